using UnityEngine;

public class FlockSlot : MonoBehaviour 
{

	// Use this for initialization
	void Awake () 
	{	
	}
	
	// Update is called once per frame
	void Update () 
	{
	}

	void OnDrawGizmos()
	{
		Gizmos.DrawIcon(this.transform.position, "FlockSlot");
	}
}
