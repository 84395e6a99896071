/*
 * Drives the banner animation shown at the start and end of an arena, with level-specific top and
 * bottom captions. Awake hides every child renderer and listens for the arena intro; that handler
 * fills the captions, plays the intro clip and arms the outro. In the tutorial the outro event
 * plays the win banner directly, while other levels wait for a clear-out or a player death to
 * choose the win or lose banner. Each outro handler sets its captions and clip, unsubscribes
 * itself and calls DoAnimation. DoAnimation shows the renderers, plays the clip with a stretched
 * letterbox clip beside it and queues FinishAnim to hide and rewind them.
 */
using UnityEngine;

public class IntroUI : MonoBehaviour {

    public AnimationClip ArenaIntroUIAnim;
    public AnimationClip ArenaWinOutroUIAnim;
    public AnimationClip ArenaLoseOutroUIAnim, EndlessLoseOutroUIAnim, LetterBoxAnim  ;
    private string _clipName;
    public tk2dTextMesh topText;
    public tk2dTextMesh bottomText;

    private Animation _anim;
    private Renderer[] _childRenderers;
    private TutorialBox tutorialBox;
    
    // Use this for initialization
	void Awake () {
        // The renderers are collected once, so renderers added as children later are never
        // toggled, and inactive children are left out by default.
        _childRenderers = GetComponentsInChildren<Renderer>();

	    foreach (var childRenderer in _childRenderers)
	    {
            childRenderer.enabled = false;
	    }
        _anim = GetComponent<Animation>();
        // This is null when the scene has no TutorialBox; OnWinOutro checks for that.
        tutorialBox = FindObjectOfType(typeof(TutorialBox)) as TutorialBox;
        Messenger<HighLevelEvents>.addListener(HighLevelEvents.OnBeginArenaIntro, OnBeginArenaIntro);
	}

	void Start () {
	}

    private void OnBeginArenaIntro()
    {
        DoIntro();

        // In the tutorial the outro always counts as a win, so its handler is bound now; elsewhere
        // the outcome is not known until a clear-out or a death message arrives.
        if (ArenaController.Instance.CurrentLevel == ArenaController.ArenaNumber.TutorialLevel)
        {
            //tutorial uses win by complete
            Messenger<HighLevelEvents>.addListener(HighLevelEvents.OnBeginArenaOutro, OnWinOutro);
        }
        else
        {
            Messenger<HighLevelEvents, BaseUnit>.addListener(HighLevelEvents.OnWinArenaByClearOut, OnWinArenaByClearOut);            
            Messenger<HighLevelEvents, BaseUnit>.addListener(HighLevelEvents.OnPlayerDied, OnPlayerDied);
        }

    }

	private void DoIntro() {
        _clipName = ArenaIntroUIAnim.name;

	    // Captions are written only when both meshes are assigned; the clip still plays without
	    // them.
	    if (bottomText != null && topText != null)
	    {
            // The level title goes in the bottom caption, with the chapter label above it.
            bottomText.text = TextModel.Instance.GetCurrentLevelTitle();
            
            switch (ArenaController.Instance.CurrentLevel)
	        {
                case ArenaController.ArenaNumber.TutorialLevel:
                    topText.text = "Welcome To";
                    break;
                case ArenaController.ArenaNumber.Arena1:
                    topText.text = "Chapter 1:";
                    break;
                case ArenaController.ArenaNumber.Arena2:
                    topText.text = "Chapter 2:";
                    break;
                case ArenaController.ArenaNumber.Arena3:
                    topText.text = "Chapter 3:";
                    break;
                case ArenaController.ArenaNumber.Arena4:
                    topText.text = "Chapter 4:";
                    break;
                case ArenaController.ArenaNumber.Arena5:
                    topText.text = "Chapter 5:";
                    break;
                case ArenaController.ArenaNumber.EndlessModeLevel:
					topText.text = "ObtaLin";
                    break;
                default:
                    topText.text = "ObtaLin";
                    // For a level with no case, string concatenation appends the enum member's
                    // name to the title.
                    bottomText.text = bottomText.text + " " + ArenaController.Instance.CurrentLevel;   
                    break;
	        }
            
            topText.Commit();
            bottomText.Commit();
	    }

	    DoAnimation();
	}

    #region Events
    private void OnWinArenaByClearOut(BaseUnit baseUnit)
    {
        // Binding the win outro only once the arena is cleared makes the later outro event play
        // the win banner.
        Messenger<HighLevelEvents>.addListener(HighLevelEvents.OnBeginArenaOutro, OnWinOutro);
    }


    private void OnPlayerDied(BaseUnit killer){
        // A death binds the lose outro, so the later outro event plays the defeat banner.
        Messenger<HighLevelEvents>.addListener(HighLevelEvents.OnBeginArenaOutro, OnLoseOutro);        
    }

    #endregion
    private void OnWinOutro()
    {
        Debug.Log("Triggered Win By ClearOut On Outro UI Component");
        _clipName = ArenaWinOutroUIAnim.name;
        if (bottomText != null && topText != null)
        {
            switch (ArenaController.Instance.CurrentLevel)
            {
                case ArenaController.ArenaNumber.TutorialLevel:
                    topText.text = "Training";
                    // The caption reads Complete only when a TutorialBox was found and reports the
                    // tutorial complete; a missing box reads as Incomplete.
                    if(tutorialBox != null && tutorialBox.tutorialComplete){
                        bottomText.text = "Complete";
                    } else{
                        bottomText.text = "Incomplete";
                    }
                    break;
                case ArenaController.ArenaNumber.Arena1:
                    topText.text = "Clear!";
                    bottomText.text = "Fearlines Chained!";
                    break;
                case ArenaController.ArenaNumber.Arena2:
                    topText.text = "Clear!";
                    bottomText.text = "StrongHorns Separated!";
                    break;
                case ArenaController.ArenaNumber.Arena3:
                    topText.text = "Clear!";
                    bottomText.text = "Howlers Exhausted!";
                    break;
                case ArenaController.ArenaNumber.Arena4:
                    topText.text = "Clear!";
                    bottomText.text = "Worriers Distracted!";
                    break;
                case ArenaController.ArenaNumber.Arena5:
                    topText.text = "Clear!";
                    bottomText.text = "Vermin Cornered!";
                    break;
                // Levels without a case, including the endless level, keep whatever captions are
                // already on the meshes, which are then committed unchanged.
                default:
                    break;
            }

            topText.Commit();
            bottomText.Commit();
        }

        // Removing itself makes this outro run once per binding.
        Messenger<HighLevelEvents>.removeListener(HighLevelEvents.OnBeginArenaOutro, OnWinOutro);
        DoAnimation();
    }

    private void OnLoseOutro()
    {              
        _clipName = ArenaLoseOutroUIAnim.name;   
        
        if (bottomText != null && topText != null)
        {
            switch (ArenaController.Instance.CurrentLevel)
            {
                case ArenaController.ArenaNumber.TutorialLevel:
                    topText.text = "Training";
                    bottomText.text = "Suspended";
                    break;
                case ArenaController.ArenaNumber.Arena1:
                    topText.text = "You Were";
                    bottomText.text = "OverWhelmed";
                    break;
                case ArenaController.ArenaNumber.Arena2:
                    topText.text = "You Were";
                    bottomText.text = "OverWhelmed";
                    break;
                case ArenaController.ArenaNumber.Arena3:
                    topText.text = "You Were";
                    bottomText.text = "OverWhelmed";
                    break;
                case ArenaController.ArenaNumber.Arena4:
                    topText.text = "You Were";
                    bottomText.text = "OverWhelmed";
                    break;
                case ArenaController.ArenaNumber.Arena5:
                    topText.text = "You Were";
                    bottomText.text = "OverWhelmed";
                    break;
                case ArenaController.ArenaNumber.EndlessModeLevel:
                    // The endless clip is chosen only inside this caption block, so with either
                    // mesh unassigned the endless level plays the arena lose clip instead.
                    _clipName = EndlessLoseOutroUIAnim.name;
                    topText.text = "You Were";
                    bottomText.text = "OverWhelmed";
                    break;
                default:
                    break;
            }
            
            topText.Commit();
            bottomText.Commit();
        }

        Messenger<HighLevelEvents>.removeListener(HighLevelEvents.OnBeginArenaOutro, OnLoseOutro);        
        DoAnimation();
    }

    private void DoAnimation()
    {
        foreach (var childRenderer in _childRenderers)
	    {
            childRenderer.enabled = true;
	    }
        
        // Indexing by a name the Animation has no state for yields null, which takes the fallback
        // branch.
        if (_anim[_clipName] != null)
        {
            DoLetterBoxAnim( _anim[_clipName].length);
            _anim.Play(_clipName);
            // The hide and rewind are timed to the clip's length, so the banner disappears as the
            // clip ends.
            InvokeManager.Add(FinishAnim, _anim[_clipName].clip.length, true);
        }
        else
        {
            //have to do something here because things will never get cleaned up
            InvokeManager.Add(FinishAnim, 3, true);
        }
        
    }

    internal void DoLetterBoxAnim(float duration)
    {
        // Layer 1 lets the letterbox play over the banner clip on layer 0, instead of a same-layer
        // play stopping the banner.
        _anim[LetterBoxAnim.name].layer = 1;
        // The speed stretches the letterbox to the given duration: a 1 s letterbox with a 4 s
        // banner gets speed 0.25 and lasts 4 s.
        _anim[LetterBoxAnim.name].speed = _anim[LetterBoxAnim.name].length / duration;
        StartCoroutine(_anim.Play(LetterBoxAnim.name, false, null));
    }


    private void FinishAnim()
    {
        foreach (var childRenderer in _childRenderers)
        {
            childRenderer.enabled = false;
        }


        // Rewinding sets both clips back to their first frame, so the next intro or outro starts
        // from the beginning.
        _anim.Rewind(_clipName);
        _anim.Rewind(LetterBoxAnim.name);
    }

}
