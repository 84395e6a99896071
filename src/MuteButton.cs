/*
 * Toggle button whose on state means sound is not muted. It reads the mute state on Awake and when
 * shown, and applies the new state to SoundEffects after each release inside.
 */
using UnityEngine;

public class MuteButton : ToggleButton
{
    protected override void Awake()
    {
        // Set before base.Awake so the flag already matches the sound state during initialisation.
        Toggle = !SoundEffects.Instance.IsMute();
        base.Awake();
    }

    void OnShowStart(bool animate)
    {
        Toggle = !SoundEffects.Instance.IsMute();   
        _sprite.spriteId = GetUpSpriteID();
    }

    protected override void OnInputUpInside(InputVO e)
    {

        // ToggleButton flips Toggle inside this call, so the check below sees the new state.
        base.OnInputUpInside(e);
        if (Toggle)
            SoundEffects.Instance.UnMute();
        else
            SoundEffects.Instance.Mute();
    }
}
