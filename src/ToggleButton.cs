/*
 * SpriteButton with a second, off set of up, down and over sprites chosen by the Toggle flag. A
 * release inside flips Toggle. The virtual sprite getters return the base sprites while Toggle is
 * true and the off sprites otherwise.
 */
using UnityEngine;
using System;

public class ToggleButton : SpriteButton {


    public String spriteID_off;
    public String downSpriteID_off;
    public String overSpriteID_off;

    protected int _upSpriteID_off, _downSpriteID_off, _overSpriteID_off;

    public bool Toggle = true;

    protected override void Awake()
    {
        // Runs the base first so _sprite is assigned before the off names are looked up.
        base.Awake();
        _upSpriteID_off = _sprite.GetSpriteIdByName(spriteID_off);
        _downSpriteID_off = _sprite.GetSpriteIdByName(downSpriteID_off);
        _overSpriteID_off = _sprite.GetSpriteIdByName(overSpriteID_off);
    }

    protected override void OnInputUpInside(InputVO e)
    {
        // Flipped before the base call so the hover sprite chosen there already reflects the new
        // state.
        Toggle = !Toggle;

        base.OnInputUpInside(e);
    }

    protected override int GetDownSpriteID()
    {
        if (Toggle)
            return base.GetDownSpriteID();
        return _downSpriteID_off;
    }

    protected override int GetUpSpriteID()
    {
        if (Toggle)
            return base.GetUpSpriteID();
        return _upSpriteID_off;
    }

    protected override int GetHoverSpriteID()
    {
        if (Toggle)
            return base.GetHoverSpriteID();
        return _overSpriteID_off;
    }

}
