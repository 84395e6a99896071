/*
 * A menu-world screen that swings a camera between preset viewpoints as overlays open, and slowly
 * orbits it while nothing animates. Showing the screen subscribes to overlay-open messages and
 * requests the title menu. Each open picks a position and target transform and tweens the camera
 * there over transitionTime, while the animating flag blocks the orbit until AnimationComplete.
 * Hiding unsubscribes and can first fade. On completion it clears the targets and restores the
 * camera pose captured in Awake.
 */
using UnityEngine;

public class MenuWorldScreen : AbstractScreen
{
    public float transitionTime = 1f;
    public float rotationSpeed = 1f;
    public float rotationLimits = 20f;
	public Transform screenCamera;
	public Transform titleCameraPosition;
    public Transform titleCameraTarget;
	public Transform storyCameraPosition;
    public Transform storyCameraTarget;
    public Transform helpCameraPosition;
    public Transform helpCameraTarget;
    public EaseType easeType = EaseType.easeInOutExpo;
	public MenuWorldUI ui;

    private Transform camTarget;
    private Transform camPosition;
    private float startRotation;

    private bool animating = false;
    private Vector3 defaultCamPos;
    private Quaternion defaultCamRot;

    /// <summary>
    /// Assigned in Awake, so it is null until this screen has woken.
    /// </summary>
    public static MenuWorldScreen instance;

    public override void Awake()
    {
        instance = this;

        defaultCamPos = screenCamera.position;
        defaultCamRot = screenCamera.rotation;

        screenCamera.transform.position = defaultCamPos;
        screenCamera.transform.rotation = defaultCamRot;

        base.Awake();
    }

    /// <summary>
    /// Orbits the camera around the current target, reversing direction when its yaw leaves
    /// startRotation ± rotationLimits. With a start of 90 and a limit of 20, positive speed flips
    /// below 70 and negative speed flips above 110.
    /// </summary>
    void Update()
    {
        if (animating)
            return;

        if(camTarget == null)
            return;

        if (rotationSpeed > 0)
        {
            if (screenCamera.transform.rotation.eulerAngles.y < startRotation - rotationLimits)
                rotationSpeed = -1 * rotationSpeed;
        }
        else if (rotationSpeed < 0)
        {
            if (screenCamera.transform.rotation.eulerAngles.y > startRotation + rotationLimits)
                rotationSpeed = -1 * rotationSpeed;
        }

        screenCamera.transform.RotateAround(camTarget.position, Vector3.down, rotationSpeed * Time.deltaTime);
    }
	
	void OnOverlayOpen(OverlayName overlay)
    {
        switch (overlay)
        {
            case OverlayName.TitleMenu: 
				ui.ToggleLogo(true);
                camTarget = titleCameraTarget;
                camPosition = titleCameraPosition;
                break;
            case OverlayName.StoryMenu:
				ui.ToggleLogo(true);
                camTarget = storyCameraTarget;
                camPosition = storyCameraPosition;
                break;
            case OverlayName.HelpMenu:
                ui.ToggleLogo(false);
                camTarget = helpCameraTarget;
                camPosition = helpCameraPosition;
                break;
            // The options menu reuses the help viewpoint.
            case OverlayName.OptionsMenu:
                ui.ToggleLogo(false);
                camTarget = helpCameraTarget;
                camPosition = helpCameraPosition;
                break;
        }

        animating = true;
        // The orbit limits centre on the yaw of the chosen position transform, not on the camera's
        // current yaw.
        startRotation = camPosition.rotation.eulerAngles.y;

        screenCamera.gameObject.MoveTo(camPosition.position, transitionTime, 0f, easeType);
        screenCamera.gameObject.RotateTo(camPosition.rotation.eulerAngles, transitionTime, 0f, easeType);

        // Clears the animating flag once the tween time has passed, which lets Update resume
        // orbiting.
        Invoke("AnimationComplete", transitionTime);
    }
    
    void AnimationComplete()
    {
        animating = false;
    }
	
    protected override void OnShowStart(bool animate)
    {
        // Blocks the orbit until the first overlay open has finished its tween.
        animating = true;

        Messenger<OverlayMessage, OverlayName>.addListener(OverlayMessage.Open, OnOverlayOpen);
        Messenger<OverlayMessage, OverlayName>.postMessage(OverlayMessage.RequestOpen, OverlayName.TitleMenu);

        base.OnShowStart(animate);
    }
	
	protected override void OnHideStart(bool animate)
	{
		Messenger<OverlayMessage, OverlayName>.removeListener(OverlayMessage.Open, OnOverlayOpen);

        if (animate)
        {
            // Requests the fade overlay, then completes the hide after half of transitionTime.
            Messenger<OverlayMessage, OverlayName>.postMessage(OverlayMessage.RequestOpen, OverlayName.Fade);
            Invoke("OnHideComplete", transitionTime / 2f);
        }
        else
        {
            base.OnHideStart(animate);
        }
	}

    protected override void OnHideComplete()
    {
        camPosition = null;
        camTarget = null;

        screenCamera.position = defaultCamPos;
        screenCamera.rotation = defaultCamRot;

        base.OnHideComplete();
    }
}
