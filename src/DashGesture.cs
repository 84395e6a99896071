/*
 * Turns a right-click or modifier-click, either alternate key, or a quick single-finger swipe into
 * a dash. Each input gives start and end viewport points, and CreateDash projects both onto the
 * ground plane and takes the flat direction between them. It then spawns a pooled dash target
 * DashDistance from this object along that direction and posts it as a queued verb. Touch input
 * tracks one finger at a time. If a swipe cannot dash while the player was dodging at touch start,
 * it is retried when the next verb completes.
 */
using UnityEngine;

public class DashGesture : MonoBehaviour {
	/// <summary>
	/// Detect gesture between swipe start and swipe end
	/// </summary>
	public DashTarget dashPrefab;
	public RhinoDashTarget rhinoDashPrefab;

    public KeyCode dashAlternateButton1 = KeyCode.Space;
    public KeyCode dashAlternateButton2 = KeyCode.LeftShift;
	/// <summary>
	/// Horizontal plane through the world origin; viewport rays are intersected with it.
	/// </summary>
	private Plane floor = new Plane(Vector3.up, Vector3.zero);
    /// <summary>
    /// Seconds after a touch begins during which dragging can still trigger a dash.
    /// </summary>
    public float DashSwipeWindow = 0.3f;

    /// <summary>
    /// Swipe lengths are in viewport units, where the full screen spans 1 on each axis.
    /// </summary>
    public float DashSwipeDistanceiPhone = 0.1f;
    public float DashSwipeDistanceiPad = 0.075f;

    private GamePlayCamera mainCam;

    private Vector3 traceStartVP;
    private Player player;
    private float startDashTime;
    private float _dashSwipeDistance;

    private Vector3 qviewPortPos;
    private Vector3 qtraceStartVP;

    private InputVO.InputID trackingFinger;
    /// <summary>
    /// Whether the player was dodging when the tracked touch began; allows one queued dash per
    /// touch.
    /// </summary>
    private bool wasDashingAtPE;


    void Awake() {
        _dashSwipeDistance = DashSwipeDistanceiPhone;
        if (Config.IsMobile() && Application.platform == RuntimePlatform.Android) {
        }
    }
	// Use this for initialization
	void Start () {
		player = Player.player;
		mainCam = GamePlayCamera.cam;
	}
	
	// Update is called once per frame
	void Update () {
		

	}

    void QueueDash(Vector3 viewPortPos, Vector3 traceStartVP) {
        qviewPortPos = viewPortPos;
        qtraceStartVP = traceStartVP;
        // Removing before adding keeps a single subscription, so only the latest queued endpoints
        // are used.
        Messenger<CombatEvents, BaseMove>.removeListener(CombatEvents.OnVerbCompleted, OnVerbCompleted);
        Messenger<CombatEvents, BaseMove>.addListener(CombatEvents.OnVerbCompleted, OnVerbCompleted);
    }

    void OnVerbCompleted(BaseMove finishedMove) {
        if (!player.IsDodging()) {
            CreateDash(qviewPortPos, qtraceStartVP);
        }
        // Unsubscribes whether or not a dash was made, so a queued dash is tried only once.
        Messenger<CombatEvents, BaseMove>.removeListener(CombatEvents.OnVerbCompleted, OnVerbCompleted);
    }


    bool CreateDash(Vector3 finalPos, Vector3 startPos) {
        Ray ray = mainCam.camera.ViewportPointToRay(finalPos);
        Vector3 finalTarget;
        // Needs the player able to dash, the level active and both rays hitting the floor;
        // otherwise it returns false and spawns nothing.
        if (player.CanDash() && ArenaController.Instance.IsCurrentLevelActive() && floor.RayIntersectionPoint(ray, out finalTarget)) {
            Ray startRay = mainCam.camera.ViewportPointToRay(startPos);
            Vector3 traceStart;
            if (floor.RayIntersectionPoint(startRay, out traceStart)) {
                
                    DashTarget theDash = dashPrefab;
                    // rhinoDashPrefab is used only while Horn of Resiliance is both unlocked and
                    // active.
                    if (player.abilityUnlocks.HasAbility(StylesUnlocks.HornOfResiliance) && player.abilityUnlocks.IsAbilityActive(StylesUnlocks.HornOfResiliance)) {
                        theDash = rhinoDashPrefab;
                    }

                    Vector3 traceStartFlat = traceStart.FlatY();
                    Vector3 finalTargetFlat = finalTarget.FlatY();
                    Debug.DrawLine(traceStartFlat, finalTargetFlat, Color.yellow, 1.0f);
                    Vector3 dir = (finalTargetFlat - traceStartFlat).FlatY().normalized;

                    
                    // Only the swipe's direction is kept; the length is always the prefab's
                    // DashDistance. For example, a flat swipe of (3,0,4) gives direction
                    // (0.6,0,0.8), and with DashDistance 5 the target lands (3,0,4) from this
                    // object.
                    Vector3 maxDashPoint2D = transform.position + (dir.normalized * theDash.DashDistance);
                    
                    Quaternion rot = Quaternion.LookRotation(dir, Vector3.up);
                        
                    
                    DashTarget dashMove = ObjectPoolManager.createPooled(theDash.gameObject, maxDashPoint2D, rot).
                        GetComponent<DashTarget>();

                    Messenger<CombatEvents, BaseMove>.postMessage(CombatEvents.OnVerbQueued, dashMove);
                    // Releasing the finger stops later drags of the same swipe from dashing again.
                    trackingFinger = InputVO.InputID.None;

                    return true;
            }
        }
        return false;
    }

    void OnGUI () {
        if (MainGameScene.paused) return;
        Event e = Event.current;
        // Only input events are handled; skipping layout and repaint passes keeps one click from
        // dashing several times in a frame.
        if (e.type == EventType.Repaint || e.type == EventType.Layout) return;
        if (Config.IsMouseBasedPlatform()) {

            if (e.isMouse && e.type == EventType.mouseDown) {
                if (e.button == 1 || Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift) || Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl) ) {
                    Vector3 traceStartVP = mainCam.camera.WorldToViewportPoint(player.transform.position);
                        
                    // GUI mouse positions count y from the top and screen coordinates count it
                    // from the bottom, hence the flip.
                    Vector2 fingerPosFlipped = new Vector2(e.mousePosition.x, Screen.height - e.mousePosition.y);
                    Vector3 projectedVec = mainCam.camera.ScreenToViewportPoint(fingerPosFlipped);
                        
                    CreateDash(projectedVec, traceStartVP);
                }
            }

            if (e.isKey && e.type == EventType.keyDown ) {
                if (e.keyCode == dashAlternateButton1 || e.keyCode == dashAlternateButton2 ) {
                    Vector3 traceStartVP = mainCam.camera.WorldToViewportPoint(player.transform.position);
                    
                    Vector2 fingerPosFlipped = new Vector2(e.mousePosition.x, Screen.height - e.mousePosition.y);
                    Vector3 projectedVec = mainCam.camera.ScreenToViewportPoint(fingerPosFlipped);
                    
                    CreateDash(projectedVec, traceStartVP);
                }
            }
        }
		for (int i=0; i < Input.touchCount; i++)
		{
			Touch touch = Input.GetTouch(i);
			switch (touch.phase)
			{
				case TouchPhase.Began:
				OnStartTouch (touch);
				break;

				case TouchPhase.Ended:
				OnEndTouch(touch);
				break;

				case TouchPhase.Moved:
                OnDragTouch(touch);
				break;

                case TouchPhase.Canceled:
                OnEndTouch(touch);
                break;

			}
		}
	}

	void OnStartTouch (Touch touch) {
        // Later fingers are ignored while one is being tracked.
        if (trackingFinger == InputVO.InputID.None) {
            wasDashingAtPE = Player.player.IsDodging();
            traceStartVP = mainCam.camera.ScreenToViewportPoint (touch.position);
            startDashTime = Time.realtimeSinceStartup;
            trackingFinger = InputVO.TouchIDToInputID(touch.fingerId);
        }
	}

    void OnDragTouch (Touch touch){
        if (trackingFinger == InputVO.TouchIDToInputID(touch.fingerId)
            && Time.realtimeSinceStartup < startDashTime + DashSwipeWindow) {
            Vector3 finalTarget = mainCam.camera.ScreenToViewportPoint(touch.position);
            // For example, from (0.5,0.5) a drag to (0.6,0.56) moves about 0.117, above the
            // default 0.1, and tries to dash. A drag to (0.55,0.55) moves about 0.07 and does not.
            if ((finalTarget - traceStartVP).magnitude > _dashSwipeDistance) {

                if (CreateDash(finalTarget, traceStartVP) == true) {
                }
                else if (wasDashingAtPE) {
                        // If dashing fails but the player was dodging at touch start, the dash
                        // waits for the next completed verb. Clearing the flag allows only one
                        // such queue per touch.
                        QueueDash(finalTarget, traceStartVP);
                        wasDashingAtPE = false;
                }
            }

        }
    }


    void OnEndTouch (Touch touch) {
        if (trackingFinger == InputVO.TouchIDToInputID(touch.fingerId)) {
            trackingFinger = InputVO.InputID.None;
        }
    }


}
