// A Button that raises OnClick, passing itself, when a primary press on its collider is released over it.
using System;
using UnityEngine;

public class ColliderButton : Button
{
	public event Action<ColliderButton> OnClick;

	protected override void OnInputUpInside(InputVO e)
	{
		bool clicked = isDown && !(e.IsMouse() && e.inputID != InputVO.InputID.Mouse0);
		base.OnInputUpInside(e);
		if (clicked && OnClick != null)
		{
			OnClick(this);
		}
	}
}
