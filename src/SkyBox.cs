// Base of the sky objects: a behaviour on the object whose renderer draws the sky.
using UnityEngine;

public class SkyBox : MonoBehaviour
{
}
