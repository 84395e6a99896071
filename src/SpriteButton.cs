/*
 * Button that shows its state through tk2d sprite IDs and an optional child text mesh that shifts
 * down while pressed. Awake takes the sprite's current ID as the up sprite and looks up the down
 * and over sprites by name. Each input hook swaps to the matching sprite and text position before
 * calling the base. The IDs come from virtual getters so subclasses can supply other sets.
 */
using UnityEngine;
using System;

public class SpriteButton : Button
{
    public String downSpriteID;
    public String overSpriteID;

    protected int _upSpriteID, _downSpriteID, _overSpriteID;

    internal tk2dBaseSprite _sprite;
    private tk2dTextMesh _text;

    public float TextDepressedOffsetY = 0.0125f;
    private Vector3 textStartLocalPosition, textPressedLocalPosition;


    protected override void Awake()
    {
        _sprite = GetComponent<tk2dBaseSprite>();

        // Whatever sprite is shown at Awake becomes the up state.
        _upSpriteID = _sprite.spriteId;
        _downSpriteID = _sprite.GetSpriteIdByName(downSpriteID);
        _overSpriteID = _sprite.GetSpriteIdByName(overSpriteID);

        _text = GetComponentInChildren<tk2dTextMesh>();
        if (_text != null)
        {
            //storing start and pressed local positions
            textStartLocalPosition = _text.transform.localPosition;
            // With the default offset of 0.0125, the text sits 0.0125 local units lower while
            // pressed.
            textPressedLocalPosition = textStartLocalPosition + (Vector3.down * TextDepressedOffsetY);
        }

        base.Awake();
    }


    protected virtual int GetDownSpriteID()
    {
        return _downSpriteID;
    }

    protected virtual int GetUpSpriteID()
    {
        return _upSpriteID;
    }

    protected virtual int GetHoverSpriteID()
    {
        return _overSpriteID;
    }

    #region InputOverrides
    internal override void OnInputDown(InputVO e)
    {
        _sprite.spriteId = GetDownSpriteID();
        PressText();
        base.OnInputDown(e);
    }

    protected override void OnInputUpOutside(InputVO e)
    {
        UnPressText();
        _sprite.spriteId = GetUpSpriteID();
        base.OnInputUpOutside(e);
    }

    /// <summary>
    /// Dragging off shows the up sprite and dragging back on shows the down sprite, so the look
    /// follows whether a release now would count as inside.
    /// </summary>
    protected override void OnInputDragExit(InputVO e)
    {
        UnPressText();
        _sprite.spriteId = GetUpSpriteID();
        base.OnInputDragExit(e);
    }

    protected override void OnInputDragEnter(InputVO e)
    {
        PressText();
        _sprite.spriteId = GetDownSpriteID();
        base.OnInputDragEnter(e);
    }

    protected override void OnInputUpInside(InputVO e)
    {
        // A release inside leaves the pointer over the button, so the hover sprite is shown rather
        // than the up sprite.
        UnPressText();
        _sprite.spriteId = GetHoverSpriteID();
        base.OnInputUpInside(e);
    }
    internal override void OnInputHoverOver(InputVO e)
    {
        UnPressText();
        _sprite.spriteId = GetHoverSpriteID();
        base.OnInputHoverOver(e);
    }
    internal override void OnInputHoverOut(InputVO e)
    {
        UnPressText();
        _sprite.spriteId = GetUpSpriteID();
        base.OnInputHoverOut(e);
    }
    #endregion InputOverrides
    protected void WibbleText()
    {
        // Does nothing when the button has no text child.
        if (_text != null)
            _text.gameObject.PunchRotation(Vector3.forward * 0.5f, 0.125f, 0f);

    }
    protected void PressText()
    {
        if (_text != null)
            _text.transform.localPosition = textPressedLocalPosition;

    }
    protected void UnPressText()
    {
        if (_text != null)
            _text.transform.localPosition = textStartLocalPosition;
    }
}
