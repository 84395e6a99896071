/*
 * Registers typed cheat patterns with the key-code listener and acts when it reports a match. The
 * constructor also subscribes to closed on-screen keyboard text and hands it to the listener, so
 * typed keyboard input can trigger the same patterns. Each match either posts a game message or
 * changes the arena level and restarts it.
 */
using UnityEngine;

public class Cheats
{
	// Patterns
	private const string RESET = "reset";
	private const string CLEARSIGHT = "clearsight";
	private const string NEXTLEVEL = "]";
	private const string PREVLEVEL = "[";
	private const string UNLOCKALLABILITIES = "a";
	private const string ENDLESSMODE = "endless";
	private const string WIN = "win";
	private const string LOSE = "lose";


	public Cheats ()
	{
		KeyCodeListener.Instance.Add( RESET );
		KeyCodeListener.Instance.Add( CLEARSIGHT );
		KeyCodeListener.Instance.Add( NEXTLEVEL );
		KeyCodeListener.Instance.Add( PREVLEVEL );
		KeyCodeListener.Instance.Add( UNLOCKALLABILITIES );
		KeyCodeListener.Instance.Add( ENDLESSMODE );
		KeyCodeListener.Instance.Add( WIN );
		KeyCodeListener.Instance.Add( LOSE );

		Messenger<KeyCodeEvent, string>.addListener( KeyCodeEvent.Match, OnKeyCodeMatch );
		Messenger<KeyboardEvent, string>.addListener( KeyboardEvent.Closed, OnKeyboardClosed );
	}


	private void OnKeyCodeMatch ( string pattern )
	{
		// Cheat codes are disabled in web player builds
		if ( !Application.isEditor && Application.isWebPlayer )
			return;


        Debug.Log( "CHEAT ACTIVATED: '" + pattern + "'" );

        switch ( pattern )
		{
        case RESET:  // Clear out all the elements in the arena - used for debug purposes.
			Messenger<HighLevelEvents>.postMessage( HighLevelEvents.OnClearGameplayElements );
			break;


        case CLEARSIGHT:
            // Unlocks the ability that belongs to the current wave.
            Messenger<HighLevelEvents, StylesUnlocks>.postMessage(HighLevelEvents.OnUnlockAbility, MobDirector.GetCurrentWave().GetUnlock());
			break;


        case NEXTLEVEL:
			// Steps forward through six arenas and wraps, so level 5 becomes 0.
			ArenaController.Instance.CurrentLevel = (ArenaController.ArenaNumber)( (int)( ArenaController.Instance.CurrentLevel + 1 ) % 6 );
			// The arena is cleared before the intro message so the new level starts empty.
			Messenger<HighLevelEvents>.postMessage( HighLevelEvents.OnClearGameplayElements );
			Messenger<HighLevelEvents>.postMessage( HighLevelEvents.OnBeginArenaIntro );
			break;

        case PREVLEVEL:
			// Adding 6 before subtracting keeps the value non-negative, so level 0 wraps to 5
			// instead of giving -1.
			ArenaController.Instance.CurrentLevel = (ArenaController.ArenaNumber)( ( (int)ArenaController.Instance.CurrentLevel + 6 - 1 ) % 6 );
			Messenger<HighLevelEvents>.postMessage( HighLevelEvents.OnClearGameplayElements );
			Messenger<HighLevelEvents>.postMessage( HighLevelEvents.OnBeginArenaIntro );
			break;


        case UNLOCKALLABILITIES:
			Player.player.abilityUnlocks.CheatUnlockAll();
			break;


        case ENDLESSMODE:
			Messenger<HighLevelEvents>.postMessage( HighLevelEvents.OnCompletedSinglePlayer );
			break;
			
        case WIN:
			// Sends the front active enemy, or null when no enemies remain.
			Messenger<HighLevelEvents, BaseUnit>.postMessage( HighLevelEvents.OnWinArenaByClearOut, MobDirector.allActiveEnemies.Count > 0 ? MobDirector.allActiveEnemies.PeekFront() : null );
			break;
			
        case LOSE:
			Messenger<HighLevelEvents, BaseUnit>.postMessage( HighLevelEvents.OnPlayerDied, null );
			break;
        };
    }


	/// <summary>
	/// Closed keyboard text goes to the listener's Check, and a match from it arrives back through
	/// OnKeyCodeMatch.
	/// </summary>
	private void OnKeyboardClosed ( string keyboardText )
	{
		KeyCodeListener.Instance.Check( keyboardText );
	}
}
