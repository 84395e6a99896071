/*
 * Chooses background music from screen changes and player death. OnScreenEntered maps menu,
 * gameplay and cutscene screens to a MusicState. ChangeState plays the matching track and clears
 * the one-shot cutscene flag it used. PlayTrack starts a clip only when it differs from the one
 * already playing.
 */
using UnityEngine;

public class SoundMusic : MonoBehaviour
{
    public AudioClip MainThemeMusic;
    public AudioClip CutsceneOverwhelmedMusic;
    public AudioClip CutsceneClearsightMusic;
    public AudioClip PreloadingMusic;
    public AudioClip[] LevelMusic;
    public float volume = 0.7F;
    private Sound _currentMusic;

    private bool _overwhelmed = false;
    private bool _clearsight = false;

    void Start()
    {
        Messenger<ScreenMessage, ScreenName>.addListener(ScreenMessage.Enter, OnScreenEntered);
        Messenger<HighLevelEvents, BaseUnit>.addListener(HighLevelEvents.OnPlayerDied, OnPlayerDied);
    }

    void OnPlayerDied(BaseUnit killer)
    {
        _overwhelmed = true;
        // Death marks the next cutscene as overwhelmed and runs the cutscene choice at once.
        OnScreenEntered(ScreenName.CutScene);
    }

    void OnScreenEntered(ScreenName sn)
    {
        switch (sn)
        {
            case ScreenName.MenuWorld:
                ChangeState(MusicState.MenuMusic);
                break;
            case ScreenName.GamePlay:
                ChangeState(MusicState.GameplayMusic);
                break;
            case ScreenName.CutScene:
                // With neither flag set, entering a cutscene keeps whatever is playing.
                if (_overwhelmed)
                    ChangeState(MusicState.CutsceneOverwhelmed);
                else if (_clearsight)
                    ChangeState(MusicState.CutsceneClearsight);
                break;
        }
    }

    void ChangeState(MusicState state)
    {
        switch (state)
        {
            case MusicState.GameplayMusic:
                PlayTrack(CurrentLevelMusic());
                break;
            case MusicState.MenuMusic:
                PlayTrack(MainThemeMusic);
                break;
            case MusicState.CutsceneOverwhelmed:
                // Cleared here, so a later cutscene entry does not replay this track unless the
                // flag is set again.
                _overwhelmed = false;
                PlayTrack(CutsceneOverwhelmedMusic);
                break;
            case MusicState.CutsceneClearsight:
                _clearsight = false;
                PlayTrack(CutsceneClearsightMusic);
                // The fade runs on _currentMusic, which is the existing sound if PlayTrack kept an
                // already playing copy of this clip.
                StartCoroutine(_currentMusic.fadeIn(5));
                break;
        }
    }

    AudioClip CurrentLevelMusic()
    {
        if (LevelMusic != null)
        {
            
            int curLevel = (int) ArenaController.Instance.CurrentLevel;
            // Indexed by the level's enum value. A null or too-short array falls back to the main
            // theme; for example, 3 clips and level 4 play the theme.
            if (LevelMusic.Length > curLevel)
                return LevelMusic[curLevel];
        }
        return MainThemeMusic;
    }

    void PlayTrack(AudioClip track)
    {
        // Re-entering a screen with the same clip leaves it playing instead of restarting it.
        if (_currentMusic == null || _currentMusic.audioSource == null || _currentMusic.audioSource.clip != track)
            _currentMusic = So.und.playBGMusic(track, volume, true);
    }

    private enum MusicState
    {
        None,
        MenuMusic,
        GameplayMusic,
        CutsceneOverwhelmed,
        CutsceneClearsight,
    } ;
}
