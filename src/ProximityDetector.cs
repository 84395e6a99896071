/*
 * Tracks which objects touch this object's collider and tells MessageTarget, through
 * SendMessageUpwards, when one arrives or leaves. Physics callbacks feed ObjectEntered and
 * ObjectExited, which keep a per-detector list without duplicates. A static list of every enabled
 * detector lets MassRemove drop one object from all of them at once, and reading ListOfObjectsNear
 * also prunes destroyed and inactive entries.
 */
using System.Collections.Generic;
using UnityEngine;


[AddComponentMenu( "Physics/Proximity Detector" )]
/**
	 * Notifies the MessageTarget game object when another object enters or
	 * leaves this object's collider.
	 **/
public class ProximityDetector : MonoBehaviour {
    public GameObject MessageTarget;

	public Color ColliderWireframeColor = Color.red;

	public bool showObjectsInProximity;

	public string MessageNameEnter = "OnProximityEnter";
	public string MessageNameExit = "OnProximityExit";

	public int targetEnterMethodID;
	public int targetExitMethodID;

	/// <summary>
	/// Seeded lazily from the scene on first access, then kept up to date by OnEnable and
	/// OnDisable.
	/// </summary>
	private static List<ProximityDetector> _allProximityDetectors;
	private List<GameObject> _listOfObjectsNear;
	
	/**
		 * Filters out destroyed and inactive objects before returning the list.
		 */
	public List<GameObject> ListOfObjectsNear {
		get {
			if ( _listOfObjectsNear.Count > 0 ) {
				// Walks backwards so RemoveAt does not shift entries not yet visited; Unity's ==
				// null also catches destroyed objects.
				for ( int i = ( _listOfObjectsNear.Count - 1 ); i >= 0; i-- ) {
					if ( _listOfObjectsNear[ i ] == null ) {
						_listOfObjectsNear.RemoveAt( i );
					} else if ( !_listOfObjectsNear[ i ].active ) {
						_listOfObjectsNear.RemoveAt( i );
					}
				}
			}
			return _listOfObjectsNear;
		}
	}

	private static List<ProximityDetector> allProximityDetectors {
		get {
			if ( _allProximityDetectors == null ) {
                _allProximityDetectors = new List<ProximityDetector>(FindObjectsOfType(typeof(ProximityDetector)) as ProximityDetector[]);
			}
			return _allProximityDetectors;
		}
	}

	private void Awake() {
		// Needs a collider on this object; trigger mode makes the OnTrigger callbacks below fire.
		collider.isTrigger = true;
        if (MessageTarget == null)
        {
            // Without an explicit target, messages go to the top of this hierarchy.
            if (transform.root != null)
            {
                MessageTarget = transform.root.gameObject;
            }
            else
            {
                MessageTarget = gameObject;
            }
        }
        _listOfObjectsNear = new List<GameObject>();
	}
	
	void Start() {
	}

	void OnEnable() {
		allProximityDetectors.AddUnique( this );
	}
	/**
		 * This not only tidies up but it stops the errors from occuring if you
		 * remove the script at runtime. 
		 * 
		 */
	void OnDisable() {
		if ( _listOfObjectsNear.Count > 0 ) {
			for ( int i = ( _listOfObjectsNear.Count - 1 ); i >= 0; i-- ) {
				// Each ObjectExited call reads ListOfObjectsNear, which can prune several entries,
				// so the index may already be past the end.
				if ( i >= _listOfObjectsNear.Count ) {
					continue;
				}
				if ( _listOfObjectsNear[ i ] != null ) {
					// Sends an exit for everything still near, so receivers hear an exit for each
					// object they were told entered.
					ObjectExited( _listOfObjectsNear[ i ] );
				} else {
					_listOfObjectsNear.RemoveAt( i );
				}
			}
		}
		_listOfObjectsNear.Clear();
		_allProximityDetectors.Remove( this );
	}

	private void ObjectEntered( GameObject enterObject ) {
		// A repeated enter, for example from both a collision and a trigger callback, is ignored
		// and not sent again.
		if ( !ListOfObjectsNear.Contains( enterObject ) ) {
			ListOfObjectsNear.Add( enterObject );

			MessageTarget.SendMessageUpwards( MessageNameEnter, enterObject, SendMessageOptions.DontRequireReceiver );

		}
	}

	private void ObjectExited( GameObject exitObject ) {

		if ( ListOfObjectsNear.Contains( exitObject ) ) {
			ListOfObjectsNear.Remove( exitObject );
			//Note there are cases in the early gameplaye where MessageTarget is being targeted before it can  be targeted.
			//wheere timing indexes are off.
			if ( MessageTarget != null ) {
				MessageTarget.SendMessageUpwards( MessageNameExit, exitObject, SendMessageOptions.DontRequireReceiver );
			}
		}
	}

	void OnCollisionEnter( Collision collision ) {
		ObjectEntered( collision.gameObject );
	}
	void OnCollisionExit( Collision collision ) {
		ObjectExited( collision.gameObject );
	}
	void OnTriggerEnter( Collider other ) {
		ObjectEntered( other.gameObject );
	}
	void OnTriggerExit( Collider other ) {
		ObjectExited( other.gameObject );
	}
	
	void OnDrawGizmos() {
		if ( Application.isPlaying && showObjectsInProximity ) {
			Color restore = Gizmos.color;
			Gizmos.color = ColliderWireframeColor;
			
			for ( int i = 0; i < ListOfObjectsNear.Count; i++ ) {
				GameObject go = ListOfObjectsNear[ i ];
				// The radius is half the diagonal of the object's collider bounds; a 2 by 2 by 1
				// box gives 1.5.
				Gizmos.DrawWireSphere( go.transform.position, go.collider.bounds.size.magnitude * 0.5f );
			}

			Gizmos.color = restore;
		}
	}

	/*
	 * Remove the object from every detector
	 */
	internal static void MassRemove( GameObject deadObject ) {
		// Lets an object that is about to disappear send exit messages from every detector that
		// tracked it.
		for ( int i = 0; i < allProximityDetectors.Count; i++ ) {
			allProximityDetectors[ i ].ObjectExited( deadObject );
		}
	}

}
