// The teleporter the player flies to after winning an arena; Teleporter.Instance finds the one in the scene.
using UnityEngine;

public class Teleporter : MonoBehaviour
{
	private static Teleporter _instance;
	public static Teleporter Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = FindObjectOfType(typeof(Teleporter)) as Teleporter;
			}
			return _instance;
		}
	}
}
