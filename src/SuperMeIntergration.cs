/*
 * Hands the player's running score totals (the award score and the four award counts) to the web
 * page that hosts the game, through the engine's call into the page's JavaScript. Outside the web
 * player there is no page, so nothing is sent.
 */
using UnityEngine;

public static class SuperMeIntergration
{
	public static void SubmitScores ( int total, int a1, int a2, int a3, int a4 )
	{
		if ( Application.isWebPlayer )
			Application.ExternalCall( "SubmitScores", total, a1, a2, a3, a4 );
	}
}
