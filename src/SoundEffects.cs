/*
 * A singleton that plays sound effects in response to Messenger events and owns the global mute.
 * Awake registers the instance and handlers and schedules UnMute one second later, which overrides
 * any mute set before then. _muted holds the chosen state. Losing focus or pausing the app
 * silences AudioListener without changing _muted, and regaining focus or resuming restores from
 * it.
 */
using System;
using UnityEngine;

public class SoundEffects : MonoBehaviour
{
    public static SoundEffects Instance { get; private set; }
    
    public AudioClip buttonClick;
    public AudioClip buttonFail;
    public AudioClip typeWriter;
    public AudioClip playerWalk;
    public AudioClip playerDash;
    public AudioClip playerCancel;
    public AudioClip wiseguySpawned;
    public AudioClip levelStart;
    public AudioClip levelComplete;
    public AudioClip levelCompleteDied;
    public AudioClip levelCompleteClearsightFlyup;
    public AudioClip clearsightReveal;
    public AudioClip clearsightDocked;
    public AudioClip clearsightCollected;
    public AudioClip powerFearlineClaw;
    public AudioClip powerStronghornCharge;
    


    public AudioClip[] PlayerAddedToChain;

    private bool _muted = false;

    void Awake()
    {
        Instance = this;
        Messenger<InputMessage, Button>.addListener(InputMessage.ButtonReleasedInsideClickedButton, OnButtonClicked);
        Messenger<CombatEvents, int>.addListener(CombatEvents.OnAddedTargetToQueue, OnAddedTargetToQueue);
        Messenger<CombatEvents, BaseMove>.addListener(CombatEvents.OnVerbStarted, OnPlayerMoveStarted);
        Messenger<HighLevelEvents, BaseUnit>.addListener(HighLevelEvents.OnPlayerDied, OnPlayerDied);
        Messenger<HighLevelEvents, BaseUnit>.addListener(HighLevelEvents.OnWinArenaByClearOut, OnWinArenaByClearOut);

        InvokeManager.Add(UnMute, 1.0f);
    }

    public void PlayFX(AudioClip clip)
    {
        // The shorter overloads fill in volume 0.7 and pitch 1.0.
        PlayFX(clip, 0.7f);
    }
    public void PlayFX(AudioClip clip, float volume)
    {
        PlayFX(clip, volume, 1.0f);
    }
    public void PlayFX(AudioClip clip, float volume, float pitch)
    {
        So.und.playSound(clip, AudioRolloffMode.Linear, volume, pitch);
    }


    void OnButtonClicked(Button b)
    {
        // Only SpriteButton instances play the click; other buttons are silent here.
        if (b is SpriteButton) //generic sprite buttons
        {
            PlayFX(buttonClick);
        }
    }

    void OnAddedTargetToQueue(int queueNumber)
    {
        if(PlayerAddedToChain.Length > 0)
        {
            // Wraps the queue position onto the clip array, so 4 clips and position 6 play clip 2.
            // C#'s % keeps the sign, so the position must be non-negative.
            int index = queueNumber%PlayerAddedToChain.Length;
            PlayFX(PlayerAddedToChain[index]);
        }
    }

    void OnPlayerMoveStarted(BaseMove move)
    {
        // The first matching type check wins, so a subclass of an earlier type would take that
        // branch.
        if (move is DashTarget)
        {
            // Dash and walk vary their pitch between 0.8 and 1.2.
            PlayFX(playerDash, 1.0f, UnityEngine.Random.Range(0.8f, 1.2f));
        }
        else if (move is MovementTarget)
        {
            PlayFX(playerWalk, 0.9f, UnityEngine.Random.Range(0.8f, 1.2f));
        }
        else if (move is FearLineSlash)
        {
            PlayFX(powerFearlineClaw);
        }
        else if(move is RhinoDashTarget)
        {
            PlayFX(powerStronghornCharge);
        }


    }

    void OnWinArenaByClearOut( BaseUnit unit)
    {
        PlayFX(levelComplete, 1f);
    }

    void OnPlayerDied( BaseUnit killer)
    {
        PlayFX(levelCompleteDied, 1f);
    }

    public void ToggleMute()
    {
        // Pause and volume are set together, so a muted listener is both halted and silent.
        _muted = !_muted;
        AudioListener.pause = _muted;
        AudioListener.volume = _muted ? 0f : 1f;
    }

    public void Mute()
    {
        _muted = true;
        AudioListener.pause = _muted;
        AudioListener.volume = _muted ? 0f : 1f;
    }

    public void UnMute()
    {
        _muted = false;
        AudioListener.pause = _muted;
        AudioListener.volume = _muted ? 0f : 1f;
    }

    public bool IsMute()
    {
        return _muted;
    }

    void OnApplicationPause(bool pause)
    {
        if (pause)
        {
            // Pausing silences audio regardless of _muted, and resuming restores the chosen state.
            AudioListener.pause = true;
            AudioListener.volume = 0f;
        }
        else
        {
            AudioListener.pause = _muted;
            AudioListener.volume = _muted ? 0f : 1f;
        }
    }

    void OnApplicationFocus(bool focus)
    {
        if (focus)
        {
            AudioListener.pause = _muted;
            AudioListener.volume = _muted ? 0f : 1f;
        }
        else
        {
            AudioListener.pause = true;
            AudioListener.volume = 0f;
        }
    }
}
