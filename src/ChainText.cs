/*
 * Drives the combo counter. On each combo-up it refills the attached AbilityBar and tweens it back
 * to empty over the drop window. It shows "x" plus the count in a child text mesh, tinted between
 * MinColor and MaxColor, and punches the scale. On a dropped combo or a gameplay reset it plays a
 * red shrink-and-shake. Start only waits for the end of the arena intro. That handler subscribes
 * the combo and reset handlers. The reset handler unsubscribes them and re-arms the intro
 * listener, so every fight runs the same cycle.
 */
using UnityEngine;
using System.Collections;

public class ChainText : MonoBehaviour
{    
	public Color MinColor = Color.blue;
	public Color MaxColor = Color.blue;
	
    public tk2dTextMesh _textChild;
	
	AbilityBar _bar;
	Vector3 _originalScale;
    public AudioClip ComboDroppedSound;

	void Awake()
	{
		// Captured before Start zeroes the scale, so later animations can restore the visible
		// size.
		_originalScale = transform.localScale;
		_bar = GetComponent<AbilityBar>();
	}

	void Start () 
	{
		transform.localScale = Vector3.zero;
		Messenger<HighLevelEvents>.addListener( HighLevelEvents.OnEndArenaIntro, OnEndArenaIntro );

        _bar.SetPositionByFraction(0); //make sure its dead before we start the arena fight

        if (_textChild != null)
        {
            _textChild.transform.localScale = Vector3.zero;
            // Only the tint is reset; the existing alpha is kept so scene-set transparency
            // survives.
            _textChild.color = Color.white.Transparency(_textChild.color.a);
            _textChild.text = string.Empty;
            _textChild.Commit();
        }
	}
	
	void OnEndArenaIntro()
	{
		Messenger<HighLevelEvents>.removeListener( HighLevelEvents.OnEndArenaIntro, OnEndArenaIntro );
		
		Messenger<ScoreEvents, int, float>.addListener( ScoreEvents.OnComboUp, OnComboUp );
        // In the tutorial the drop listener is not added here; OnComboUp adds it once exactly
        // three enemies are active.
        if (ArenaController.Instance.CurrentLevel != ArenaController.ArenaNumber.TutorialLevel)
		    Messenger<ScoreEvents>.addListener( ScoreEvents.OnComboDropped, OnComboDropped );
        
        Messenger<HighLevelEvents>.addListener(HighLevelEvents.OnClearGameplayElements, OnReset);
	}

    void OnReset()
    {
        StartCoroutine("DropComboAnim");        
        Messenger<HighLevelEvents>.addListener(HighLevelEvents.OnEndArenaIntro, OnEndArenaIntro);
	    Messenger<ScoreEvents>.removeListener( ScoreEvents.OnComboDropped, OnComboDropped );
		Messenger<ScoreEvents, int, float>.removeListener( ScoreEvents.OnComboUp, OnComboUp );    
        Messenger<HighLevelEvents>.removeListener(HighLevelEvents.OnClearGameplayElements, OnReset);
    }
	
	void OnComboUp(int combonum, float durationToDropAfter)
	{
        // Tutorial rule: with one or no enemies left the combo display is not updated at all.
        if (ArenaController.Instance.CurrentLevel == ArenaController.ArenaNumber.TutorialLevel && MobDirector.allActiveEnemies.Count <= 1)
            return;
        else if (ArenaController.Instance.CurrentLevel == ArenaController.ArenaNumber.TutorialLevel && MobDirector.allActiveEnemies.Count == 3)
            Messenger<ScoreEvents>.addListener(ScoreEvents.OnComboDropped, OnComboDropped);

        // Cancels a pending drop animation and any running tweens, so a new combo is never shrunk
        // or cleared while on screen.
        StopCoroutine("DropComboAnim");
        iTween.Stop(gameObject);
		_bar.SetPositionByFraction(1);
		_bar.TweenTo(0, durationToDropAfter);
		transform.rotation = Quaternion.identity;
		transform.localScale = _originalScale;

        if (_textChild != null)
        {
            iTween.Stop(_textChild.gameObject);
            _textChild.transform.localScale = Vector3.one;
		    // Colour ramps with the count: combonum / 5 gives 0.2 at x1 and 1.0 at x5, and
		    // Color.Lerp clamps, so x8 also shows MaxColor.
		    _textChild.color = Color.Lerp(MinColor.Transparency(_textChild.color.a), MaxColor.Transparency(_textChild.color.a), combonum/5.0f);
		    _textChild.text = "x" + combonum.ToString();
		    _textChild.Commit();
        }

        StopCoroutine("ComboUpAnim");
        StartCoroutine("ComboUpAnim", durationToDropAfter);
	}

    IEnumerator ComboUpAnim(float durationToDropAfter)
    {

        // Waits until the end of the frame before adding the punch tweens, after the stop calls
        // made in OnComboUp.
        yield return new WaitForEndOfFrame();

        gameObject.PunchScale(Vector3.one.FlatZ() * 1.5f, 0.1625f, 0);

        if (_textChild != null)
        {
            _textChild.transform.localScale = Vector3.one;
            _textChild.gameObject.PunchScale(Vector3.one.FlatZ() * 1.5f, 0.1625f, 0);
        }
    }
	
	void OnComboDropped()
	{
        iTween.Stop(gameObject);

        if (_textChild != null)
        {
            iTween.Stop(_textChild.gameObject);
        }
        if (ComboDroppedSound != null)
        {
            // Pitch rises with the player's combo counter: 0 gives 0.8, 5 gives 1.0, and 10 or
            // more gives 1.2.
            if (!Player.player.IsDead())
                SoundEffects.Instance.PlayFX(ComboDroppedSound, 1f, Mathf.Lerp(0.8f, 1.2f, Mathf.Clamp01(Player.player.comboCounter / 10f)));
        }
        StartCoroutine("DropComboAnim");
	}

    IEnumerator DropComboAnim()
    {
        // Empties the bar at once rather than letting the drain tween finish.
        _bar.SetPositionByFraction(0);
        iTween.Stop(gameObject);

        yield return new WaitForEndOfFrame();

		transform.rotation = Quaternion.identity;
		transform.localScale = _originalScale;

        // The first term is multiplied by zero, so the target is just (0,0,1): the counter
        // collapses in x and y over 0.5 s after a 0.125 s delay.
        gameObject.ScaleTo(Vector3.one.FlatZ() * 0 + Vector3.forward, 0.5f, 0.125f, EaseType.easeOutCubic);
        gameObject.ShakePosition(Vector3.one.FlatZ() * 0.05f, 0.25f, 0);

        if (_textChild != null)
        {
            // The text jumps to double size and turns red, then shrinks to zero over 1.5 s.
            _textChild.transform.localScale = Vector3.one * 2;
            _textChild.gameObject.ScaleTo(Vector3.one.FlatZ() * 0, 1.5f, 0.125f, EaseType.easeOutCubic);

            _textChild.color = Color.red.Transparency(_textChild.color.a);
            _textChild.Commit();
        }        
        // The text is blanked after one second, before the 0.125 s delay plus 1.5 s shrink has
        // finished.
        yield return new WaitForSeconds(1f);
        if (_textChild != null)
        {
            _textChild.text = string.Empty;
            _textChild.Commit();
        }
    }
}
