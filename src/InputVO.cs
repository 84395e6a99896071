using UnityEngine;

public class InputVO : System.ICloneable {

    public enum InputType
    {
        None, 
        InputDown, InputUp, InputDrag,TouchCancel, InputLongHold, MouseMove
    }
    public InputType inputType = InputType.None;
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
    public RaycastHit hitInfo;
    public AbstractInput target;
    public bool valid = true;//invalid messages do not get forwarded and are ignored

    public object Clone()
    {
        return new InputVO() { inputType = inputType, position = position, camera = camera, deltaPosition = deltaPosition, touchInfo = touchInfo, inputID = inputID,valid = valid };

    }

    public static InputID TouchIDToInputID(int fingerID)
    {
        return (InputID)(fingerID + 8);
    }

    public static InputID MouseButtonToInputID(int MouseButtonNumber)
    {
        return (InputID)(MouseButtonNumber + 1);
    }

    public override string ToString()
    {
        return string.Format("[InputVO.inputStyle]:  " + this.inputType.ToString() + "[InputVO.inputID]:  " + this.inputID.ToString());
    }

    public static bool IsTouchID(InputID fingerID)
    {
        return (int)fingerID >= 8 && (int)fingerID <= 17;
    }
    public static bool IsMouseID(InputID mouseID)
    {
        return (int)mouseID >= 1 && (int)mouseID <= 7;
    }
    public bool IsMouse()
    {
        return (int)inputID >= 0 && (int)inputID <= 7;
    }
    public bool IsTouch()
    {
        return (int)inputID >= 8 && (int)inputID <= 17;
    }
}
