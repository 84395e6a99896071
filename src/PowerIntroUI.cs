/*
 * Shows a full-screen card when an ability is unlocked during an arena, with the ability's name,
 * description, icon and particles. Awake hides all child renderers, indexes the child ability
 * icons by style and waits for the end of the arena intro, which arms the unlock and
 * clear-gameplay listeners. When gameplay is cleared, OnReset swaps those listeners back so the
 * next intro end re-arms them. An unlock fills the captions and plays the card in DoAnimation
 * under slow motion, with a background fade and a popup lockout. FinishAnim later posts a
 * completion message and hides everything.
 */
using System.Collections.Generic;
using UnityEngine;

public class PowerIntroUI : MonoBehaviour {

    public Renderer BackgroundFade;
    public tk2dTextMesh topText;
    public tk2dTextMesh bottomText;
    public ParticleSystem particles;
    private AbilityIcon[] abilityIconsBig;
    private Dictionary<StylesUnlocks, AbilityIcon> abilityIconsByStyle;
    
    private Animation _anim;
    private Renderer[] _childRenderers;
    private StylesUnlocks lastUnlockedStyle;

    // Use this for initialization
    void Awake()
    {
        _childRenderers = GetComponentsInChildren<Renderer>();

        foreach (var childRenderer in _childRenderers)
        {
            childRenderer.enabled = false;
        }
        _anim = GetComponent<Animation>();        
        abilityIconsBig = GetComponentsInChildren<AbilityIcon>();
        abilityIconsByStyle = new Dictionary<StylesUnlocks, AbilityIcon>();
        foreach (var icon in abilityIconsBig)
        {
            // Add throws on a repeated key, so each style may have at most one icon among the
            // children.
            abilityIconsByStyle.Add(icon._styleAssociated, icon);
        }


        Messenger<HighLevelEvents>.addListener(HighLevelEvents.OnEndArenaIntro, OnEndArenaIntro);
    }



    #region Events

    private void OnEndArenaIntro()
    {
        // Unsubscribing itself keeps this handler from re-arming within one arena; OnReset
        // subscribes it again.
        Messenger<HighLevelEvents>.removeListener(HighLevelEvents.OnEndArenaIntro, OnEndArenaIntro);        
        Messenger<HighLevelEvents, StylesUnlocks>.addListener(HighLevelEvents.OnUnlockAbility, OnUnlockAbility);        
        Messenger<HighLevelEvents>.addListener(HighLevelEvents.OnClearGameplayElements, OnReset);      
        

    }
    #endregion

    void OnReset()
    {        
        Messenger<HighLevelEvents>.addListener(HighLevelEvents.OnEndArenaIntro, OnEndArenaIntro);
        Messenger<HighLevelEvents, StylesUnlocks>.removeListener(HighLevelEvents.OnUnlockAbility, OnUnlockAbility);
        Messenger<CombatEvents, StylesUnlocks>.removeListener(CombatEvents.OnSpecialStarted, OnSpecialStarted);
        Messenger<HighLevelEvents>.removeListener(HighLevelEvents.OnClearGameplayElements, OnReset);
        
        // Stops any card clip still playing when gameplay elements are cleared.
        _anim.Stop();
    }

	private void OnUnlockAbility(StylesUnlocks unlock) {
	    // The style is stored so DoAnimation can show the matching icon, OnSpecialStarted can
	    // match the style and FinishAnim can report it.
	    lastUnlockedStyle = unlock;
        
        var powerCopy = TextModel.Instance.GetPowersVO(unlock);
        topText.text = powerCopy.name;
        topText.Commit();
        bottomText.text = powerCopy.description;
        bottomText.Commit();
        // Resetting the time restarts the particle burst from the beginning even if it was still
        // playing.
        particles.time = 0;
        particles.Play();

	    DoAnimation();

	    // Subscribing after the card starts means only a special used after this unlock is caught.
	    Messenger<CombatEvents, StylesUnlocks>.addListener(CombatEvents.OnSpecialStarted, OnSpecialStarted);
	}

    private void OnSpecialStarted(StylesUnlocks style)
    {
        // Specials of other styles are ignored, and the listener stays until this style's special
        // starts.
        if (lastUnlockedStyle == style)
        {
            var powerCopy = TextModel.Instance.GetPowersVO(lastUnlockedStyle);
            topText.text = powerCopy.name;
            topText.Commit();
            bottomText.text = powerCopy.description;
            bottomText.Commit();

            Messenger<CombatEvents, StylesUnlocks>.removeListener(CombatEvents.OnSpecialStarted, OnSpecialStarted);
        }

    }
    private void DoAnimation()
    {
        Debug.Log("Playing Power Unlock Sound Sting at Time: " + Time.timeSinceLevelLoad);
        SoundEffects.Instance.PlayFX(SoundEffects.Instance.clearsightReveal);
        var clipName = "UnlockPowerFirstUse";
        foreach (var childRenderer in _childRenderers)
        {
            childRenderer.enabled = true;
        }
        // All renderers were just enabled, so this hides every icon except the one for
        // lastUnlockedStyle.
        foreach (var style in abilityIconsByStyle.Keys)
        {
            abilityIconsByStyle[style].renderer.enabled = lastUnlockedStyle == style;
        }

        if (_anim[clipName] != null)
        {
            BackgroundFade.renderer.material.color = BackgroundFade.renderer.sharedMaterial.color.Transparency(0);            
            BackgroundFade.gameObject.FadeTo(.8f, .5f, 0, true);
            // UnFade starts half a second before the end so its 0.5 s fade-out finishes with the
            // clip. A 4 s clip fades in from 0 to 0.5 s, starts fading out at 3.5 s and finishes
            // at 4 s.
            InvokeManager.Add(UnFade, _anim[clipName].length-.5f, true);
            GamePlayUI.LockoutPopupsFor(_anim[clipName].length);            
            StartCoroutine(_anim.Play(clipName, false, null));
            InvokeManager.Add( FinishAnim, _anim[clipName].length, true);
            // Slow motion and the popup lockout both last for the clip's length; FinishAnim is
            // what ends the slow motion.
            SlowMo.Slow(0, _anim[clipName].length, true);
        }
        else
        {
          BackgroundFade.renderer.material.color = BackgroundFade.renderer.sharedMaterial.color.Transparency(0);
          BackgroundFade.gameObject.FadeTo(.8f, .5f, 0, true);
          // The fallback keeps the same timeline over a fixed 3 s: the fade-out starts at 2.5 s
          // and the card finishes at 3 s.
          InvokeManager.Add(UnFade, 2.5f, true);
          GamePlayUI.LockoutPopupsFor(3f);            
          InvokeManager.Add(FinishAnim, 3, true);
          SlowMo.Slow(0, 3, true);
        }

    }


    private void UnFade()
    {
        BackgroundFade.gameObject.FadeTo(0f, .5f, 0f, true);
    }

    private void DoDescriptionAnim()
    {
        // This runs the same timed card as DoAnimation but without the sound or the icon
        // filtering, so every icon renderer is left enabled.
        var clipName = "UnlockPowerFirstUse";
        foreach (var childRenderer in _childRenderers)
        {
            childRenderer.enabled = true;
        }

        if (_anim[clipName] != null)
        {
            BackgroundFade.renderer.material.color = BackgroundFade.renderer.sharedMaterial.color.Transparency(0);            
            BackgroundFade.gameObject.FadeTo(.8f, .5f, 0, true);
            InvokeManager.Add(UnFade, _anim[clipName].length-.5f, true);
            GamePlayUI.LockoutPopupsFor(_anim[clipName].length);            
            StartCoroutine(_anim.Play(clipName, false, null));
            InvokeManager.Add( FinishAnim, _anim[clipName].length, true);
            SlowMo.Slow(0, _anim[clipName].length, true);
        }
        else
        {
          BackgroundFade.renderer.material.color = BackgroundFade.renderer.sharedMaterial.color.Transparency(0);
          BackgroundFade.gameObject.FadeTo(.8f, .5f, 0, true);
          InvokeManager.Add(UnFade, 2.5f, true);
          GamePlayUI.LockoutPopupsFor(3f);            
          InvokeManager.Add(FinishAnim, 3, true);
          SlowMo.Slow(0, 3, true);
        }
    }
    private void FinishAnim()
    {
        // The message is posted before hiding, so listeners get the style of the card that just
        // closed.
        Messenger<HighLevelEvents, StylesUnlocks>.postMessage(HighLevelEvents.OnAbilityIntroComplete, lastUnlockedStyle);
        SlowMo.StopSlow();

        foreach (var childRenderer in _childRenderers)
        {
            childRenderer.enabled = false;
        }

        // This stops the clip-playing coroutine started in DoAnimation, along with any other
        // coroutine on this component.
        StopAllCoroutines();
        _anim.Rewind();

    }

    private void UnPauseGameplay()
    {
        // This only ends slow motion; it neither posts the completion message nor hides the card.
        SlowMo.StopSlow();
    }
}
