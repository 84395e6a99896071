/*
 * Slides the cutscene dialogue pieces (skip, next, prev, name box and text box) between their
 * scene positions and offscreen offsets. Awake records each piece's local position in a
 * dictionary, then shifts every piece offscreen. Show tweens each piece back to its stored spot.
 * Hide adds fixed offsets to wherever the piece is now. Messenger conversation events drive the
 * animated show and hide. OnShowStart and OnHideStart offer both animated and instant versions.
 */
using UnityEngine;
using System.Collections.Generic;

public class CutSceneUI : MonoBehaviour
{
	public Transform skip;
    public Transform next;
    public Transform prev;
    public Transform nameBox;
    public Transform textBox;

    private Dictionary<Transform, Vector3> defaultPositions = new Dictionary<Transform,Vector3> ();
	
	void Awake()
	{
		// Positions must be captured before OnHideStart below moves the pieces; Dictionary.Add
		// throws if two fields hold the same Transform.
		defaultPositions.Add(skip, skip.localPosition);		
		defaultPositions.Add(next, next.localPosition);
        defaultPositions.Add(prev, prev.localPosition);
        defaultPositions.Add(nameBox, nameBox.localPosition);
        defaultPositions.Add(textBox, textBox.localPosition);
        
		OnHideStart(false);        
	}
	
	void Start()
	{   
        Messenger<AnimationEvents>.addListener(AnimationEvents.OnShowConversationBox, ShowAnimated);        
        Messenger<AnimationEvents>.addListener(AnimationEvents.OnHideConversationBox, HideAnimated);        
	}
	
	internal void OnShowStart(bool animate)
	{
		if(animate)
		{
			ShowAnimated();
		}
		else
		{
            // The instant show snaps each piece back to its recorded spot.
            skip.transform.localPosition = defaultPositions[skip];
            next.transform.localPosition = defaultPositions[next];
            prev.transform.localPosition = defaultPositions[prev];
            nameBox.transform.localPosition  = defaultPositions[nameBox];
            textBox.transform.localPosition = defaultPositions[textBox];
		}
	}

    /// <summary>
    /// Targets are absolute, so repeated shows land in the same place. Skip and text box start at 0
    /// s, the name box at 0.2 s and the arrows at 0.4 s, each moving over 0.5 s.
    /// </summary>
    void ShowAnimated()
    {
        iTween.MoveTo(skip.gameObject, iTween.Hash(
            "time", 0.5f,
            "delay", 0f,
            "isLocal", true,
            "position", defaultPositions[skip],
            "easeType", iTween.EaseType.easeOutBack
            ));

        iTween.MoveTo(textBox.gameObject, iTween.Hash(
            "time", 0.5f,
            "delay", 0f,
            "isLocal", true,
            "position", defaultPositions[textBox],
            "easeType", iTween.EaseType.easeOutBack
            ));

        iTween.MoveTo(nameBox.gameObject, iTween.Hash(
            "time", 0.5f,
            "delay", 0.2f,
            "isLocal", true,
            "position", defaultPositions[nameBox],
            "easeType", iTween.EaseType.easeOutBack
            ));

        iTween.MoveTo(next.gameObject, iTween.Hash(
            "time", 0.5f,
            "delay", 0.4f,
            "isLocal", true,
            "position", defaultPositions[next],
            "easeType", iTween.EaseType.easeOutBack
            ));

        iTween.MoveTo(prev.gameObject, iTween.Hash(
            "time", 0.5f,
            "delay", 0.4f,
            "isLocal", true,
            "position", defaultPositions[prev],
            "easeType", iTween.EaseType.easeOutBack
            ));
    }
	
	internal void OnHideStart(bool animate)
	{
		if(animate)
		{
            HideAnimated();
		}
		else
		{			
            // Offsets are relative to the current position. Skip goes up-right, next down-right,
            // prev down-left, and both boxes straight down, one unit per axis. Hiding twice moves
            // the pieces two units.
            skip.localPosition += Vector3.right + Vector3.up;
            next.localPosition += Vector3.down + Vector3.right;
            prev.localPosition += Vector3.down - Vector3.right;
            nameBox.localPosition += Vector3.down;
            textBox.localPosition += Vector3.down;
		}
	}

    /// <summary>
    /// Same offsets as the instant hide, tweened over 0.5 s, with the boxes following at 0.1 s and
    /// 0.2 s. Targets come from current positions, so hiding mid-show offsets from wherever the
    /// show tween has reached.
    /// </summary>
    void HideAnimated()
    {
        iTween.MoveTo(skip.gameObject, iTween.Hash(
            "time", 0.5f,
            "delay", 0f,
            "isLocal", true,
            "position", skip.localPosition + Vector3.up + Vector3.right,
            "easeType", iTween.EaseType.easeInQuad
            ));

        iTween.MoveTo(next.gameObject, iTween.Hash(
            "time", 0.5f,
            "delay", 0f,
            "isLocal", true,
            "position", next.localPosition + Vector3.down + Vector3.right,
            "easeType", iTween.EaseType.easeInQuad
            ));

        iTween.MoveTo(prev.gameObject, iTween.Hash(
            "time", 0.5f,
            "delay", 0f,
            "isLocal", true,
            "position", prev.localPosition + Vector3.down - Vector3.right,
            "easeType", iTween.EaseType.easeInQuad
            ));

        iTween.MoveTo(nameBox.gameObject, iTween.Hash(
            "time", 0.5f,
            "delay", 0.1f,
            "isLocal", true,
            "position", nameBox.localPosition + Vector3.down,
            "easeType", iTween.EaseType.easeInQuad
            ));

        iTween.MoveTo(textBox.gameObject, iTween.Hash(
            "time", 0.5f,
            "delay", 0.2f,
            "isLocal", true,
            "position", textBox.localPosition + Vector3.down,
            "easeType", iTween.EaseType.easeInQuad
            ));
    }
}
