/*
 * Mutable event object passed from InputCentral through InputManager to AbstractInput. Mouse
 * buttons and touch fingers share the InputID enum so one held-ID list can track both. The static
 * helpers convert raw button and finger numbers into it and classify IDs by numeric range.
 */
using UnityEngine;

public class InputVO : System.ICloneable {

    public enum InputType
    {
        None, 
        InputDown, InputUp, InputDrag,TouchCancel, InputLongHold, MouseMove
    }
    public InputType inputType = InputType.None;
    /// <summary>
    /// Numeric order matters: None is 0, Mouse0 to Mouse7 take 1 to 7 with no Mouse5, and Touch0 to
    /// Touch9 take 8 to 17. The range checks and the minus 8 in AbstractInput rely on this.
    /// </summary>
    public enum InputID
    {
        None,
        Mouse0,
        Mouse1,
        Mouse2,
        Mouse3,
        Mouse4,
        Mouse6,
        Mouse7,
        Touch0,
        Touch1,
        Touch2,
        Touch3,
        Touch4,
        Touch5,
        Touch6,
        Touch7,
        Touch8,
        Touch9,

    }

    public InputID inputID;
    public Camera camera;
    public Vector2 position;
    public Vector2 deltaPosition;
    public Touch touchInfo;
    /// <summary>
    /// hitInfo and target are filled per hit by InputManager, and Clone does not copy them.
    /// </summary>
    public RaycastHit hitInfo;
    public AbstractInput target;
    public bool valid = true;//invalid messages do not get forwarded and are ignored

    public object Clone()
    {
        return new InputVO() { inputType = inputType, position = position, camera = camera, deltaPosition = deltaPosition, touchInfo = touchInfo, inputID = inputID,valid = valid };

    }

    public static InputID TouchIDToInputID(int fingerID)
    {
        // Finger 2 becomes 2 + 8 = 10, which is Touch2.
        return (InputID)(fingerID + (int)InputID.Touch0);
    }

    public static InputID MouseButtonToInputID(int MouseButtonNumber)
    {
        // Button 0 becomes Mouse0, and button 5 becomes 6, which is Mouse6.
        return (InputID)(MouseButtonNumber + (int)InputID.Mouse0);
    }

    public override string ToString()
    {
        return string.Format("[InputVO.inputStyle]:  " + this.inputType.ToString() + "[InputVO.inputID]:  " + this.inputID.ToString());
    }

    public static bool IsTouchID(InputID fingerID)
    {
        return fingerID >= InputID.Touch0 && fingerID <= InputID.Touch9;
    }
    public static bool IsMouseID(InputID mouseID)
    {
        return mouseID >= InputID.Mouse0 && mouseID <= InputID.Mouse7;
    }
    public bool IsMouse()
    {
        // Includes None, so events without an ID, such as mouse moves, count as mouse.
        return inputID >= InputID.None && inputID <= InputID.Mouse7;
    }
    public bool IsTouch()
    {
        return inputID >= InputID.Touch0 && inputID <= InputID.Touch9;
    }
}
