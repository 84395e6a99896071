/*
 * Base component for objects that react to pointer input on their own collider. InputManager
 * delivers down, drag and up events through OnInputEvent. The first held input caches the camera
 * and starts listening for the InputUp message that InputCentral posts, so a release anywhere
 * still reaches the object. While any input ID is held, LateUpdate polls that pointer each frame
 * and turns its movement into enter, exit, inside or outside drag callbacks. On release, the
 * object picks the inside or outside up callback by raycasting against its own collider.
 * Subclasses override the virtual hooks.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public abstract class AbstractInput : MonoBehaviour
{

    /// <summary>
    /// When true, InputManager keeps passing the same event to objects farther along the ray after
    /// this one handles it. When false, this object ends the chain.
    /// </summary>
    public bool allowInputBehind = false;
    public bool activateWhenAllReleased = true;//otherwise it activates when first input is released

    /// <summary>
    /// Camera from the first held event. IsInputOver and GetHitInfo raycast with it, so they need
    /// an earlier down or drag.
    /// </summary>
    private Camera _cam;

    /// <summary>
    /// IDs currently held, in the order they were first registered. Drag polling in LateUpdate
    /// follows the ID that PeekFront returns.
    /// </summary>
    private List<InputVO.InputID> _registeredInputIDs = new List<InputVO.InputID>();
    /// <summary>
    /// Screen position seen last frame. Vector2.zero is treated as unset by CheckDragLocations, and
    /// ClearRegisteredInputIDs resets to it.
    /// </summary>
    private Vector2 _latestInputPosition = new Vector2();
    public virtual void OnInputEvent(InputVO e)
    {
        if (!enabled) return;
        switch (e.inputType)
        {
            case InputVO.InputType.InputDown: RegisterInputID(e); OnInputDown(e); break;
            // A drag registers too, so an input pressed elsewhere and dragged onto the collider
            // becomes held without OnInputDown.
            case InputVO.InputType.InputDrag: RegisterInputID(e); break;
            case InputVO.InputType.InputUp: UnRegisterInputID(e); break;
            case InputVO.InputType.TouchCancel: UnRegisterInputID(e); break;
        }
    }

    internal void RegisterInputID(InputVO e)
    {
        if (_registeredInputIDs.Count == 0)
        { //do only for first input down
            _cam = e.camera;
            _latestInputPosition = e.position;
            // The raycast chain never delivers a release that happens off the collider, so this
            // subscription is what lets it reach OnInputEvent.
            Messenger<InputMessage,InputVO>.addListener(InputMessage.InputUp, OnInputEvent);
    }
        // Repeated downs or drags for the same ID are not added twice.
        if (!_registeredInputIDs.Contains(e.inputID)) _registeredInputIDs.Add(e.inputID);
    }

    private void UnRegisterInputID(InputVO e)
    {
        if (activateWhenAllReleased)
        {//activate if all inputids are released
            // A release for an ID that is not held is ignored.
            if (_registeredInputIDs.Contains(e.inputID))
            {
                _registeredInputIDs.Remove(e.inputID);
                // Up callbacks fire only when the last held ID is released. For example, with two
                // fingers down, lifting one only removes its ID.
                if (!IsDown())
                {
                    Messenger<InputMessage, InputVO>.removeListener(InputMessage.InputUp, OnInputEvent);
                    if (IsInputOver(e.position)) OnInputUpInside(e);//input WAS over the object's collider
                    else OnInputUpOutside(e);
                }
            }
        }
        else
        {//activate if first inputid is released
            // In first-release mode only the ID from PeekFront counts. Releasing any other held ID
            // does nothing, and the whole set is cleared once the callback fires.
            if (_registeredInputIDs.PeekFront() == e.inputID)
            {
                Messenger<InputMessage, InputVO>.removeListener(InputMessage.InputUp, OnInputEvent);
                if (_registeredInputIDs.Contains(e.inputID) && IsInputOver(e.position)) OnInputUpInside(e);//input WAS over the object's collider
                else OnInputUpOutside(e);
                _registeredInputIDs.Clear();
            }
        }
    }

    protected virtual void OnDestroy()
    {
        ClearRegisteredInputIDs();
    }

    /// <summary>
    /// Drops the held IDs, the stored position and the InputUp subscription, so the global message
    /// stops calling this object.
    /// </summary>
    protected void ClearRegisteredInputIDs()
    {
        _registeredInputIDs.Clear();
        _latestInputPosition = new Vector2();
        Messenger<InputMessage, InputVO>.removeListener(InputMessage.InputUp, OnInputEvent);
    }

    public virtual void LateUpdate()
    {//process drags

        if (IsDown())
        {
            if (InputVO.IsTouchID(_registeredInputIDs.PeekFront()))
            {
                // Touch0 has enum value 8, so subtracting 8 recovers the finger ID. For example,
                // Touch3 is 11 and maps back to finger 3.
                int fingerID = (int)_registeredInputIDs.PeekFront() - 8;

                for (int i = 0; i < Input.touchCount; i++)
                {
                    Touch t = Input.GetTouch(i);
                    if (t.fingerId == fingerID)
                    {
                        CheckDragLocations(t.position);
                        _latestInputPosition = t.position;
                    }
                }
            }
            else
            {//mouse 
                           
                CheckDragLocations(Input.mousePosition);
                _latestInputPosition = Input.mousePosition;
            }
        }

    }


    private void CheckDragLocations(Vector2 pos)
    {
        // Nothing happens when the pointer has not moved or no earlier position exists.
        if (_latestInputPosition != pos && _latestInputPosition != Vector2.zero)
        {
            // Comparing the inside state of the last frame with now picks the callback: outside to
            // inside is enter, inside to outside is exit.
            bool latest = IsInputOver(_latestInputPosition);
            bool now = IsInputOver(pos);
            InputVO e = new InputVO();
            e.inputType = InputVO.InputType.InputDrag;
            e.inputID = _registeredInputIDs.PeekFront();
            e.position = pos;
            e.deltaPosition = pos - _latestInputPosition;
            e.camera = _cam;
            if (!latest && now) OnInputDragEnter(e);
            else if (latest && !now) OnInputDragExit(e);
            else if (latest && now) OnInputDragInside(e);
            else OnInputDragOutside(e);
        }
    }

    private bool IsInputOver(Vector2 pos)
    {//pos is the current mouse/touch position
        // Only this object's own collider is tested, so other colliders in front do not block the
        // result.
        Ray ray = _cam.ScreenPointToRay(pos);
        Debug.DrawRay(ray.origin, ray.direction * _cam.farClipPlane, Color.green, 0.2f);
        RaycastHit hit;
        return collider.Raycast(ray, out hit, _cam.farClipPlane);


    }

    /// <summary>
    /// Returns a default RaycastHit when the ray misses.
    /// </summary>
    protected RaycastHit GetHitInfo(Vector2 pos)
    {//pos is the current mouse/touch position
        Ray ray = _cam.ScreenPointToRay(pos);
        RaycastHit hit;
        collider.Raycast(ray, out hit, _cam.farClipPlane);
        return hit;
    }

    public bool IsDown()
    {
        return _registeredInputIDs.Count > 0;
    }

    internal virtual void OnInputDown(InputVO e)
    {
    }

    protected virtual void OnInputUp(InputVO e)
    {
        // Touches have no hover phase, so a touch release also ends hover.
        if (e.IsTouch()) OnInputHoverOut(e);
    }

    protected virtual void OnInputUpInside(InputVO e)
    {
        OnInputUp(e);
    }

    protected virtual void OnInputUpOutside(InputVO e)
    {
        OnInputUp(e);
    }

    protected virtual void OnInputDragEnter(InputVO e)
    {
        OnInputDrag(e);
    }

    protected virtual void OnInputDragExit(InputVO e)
    {
        OnInputDrag(e);
    }

    protected virtual void OnInputDragInside(InputVO e)
    {
        OnInputDrag(e);
    }

    protected virtual void OnInputDragOutside(InputVO e)
    {
        OnInputDrag(e);
    }

    protected virtual void OnInputDrag(InputVO e)
    {

    }

    internal virtual void OnInputHoverOver(InputVO e)
    {

    }
    internal virtual void OnInputHoverOut(InputVO e)
    {

    }

}
