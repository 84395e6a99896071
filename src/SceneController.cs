/*
 * Routes clicks on two arrow buttons to spin the car, with handlers attached only while this
 * component is enabled.
 */
using UnityEngine;

public class SceneController : MonoBehaviour
{
	public TorqueSpin car;

	public ColliderButton leftArrow;
	public ColliderButton rightArrow;

	void OnEnable ()
	{
		leftArrow.OnClick += ArrowPressed;
		rightArrow.OnClick += ArrowPressed;
	}
	
	
	void OnDisable ()
	{
		leftArrow.OnClick -= ArrowPressed;
		rightArrow.OnClick -= ArrowPressed;
	}
	
	
	private void ArrowPressed ( ColliderButton pressedArrow )
	{
		// The buttons are told apart by GameObject name, so a renamed arrow does nothing.
		switch ( pressedArrow.name )
		{
		case "LeftArrow":
			car.SpinLeft();
			break;
		case "RightArrow":
			car.SpinRight();
			break;
		}
	}
}
