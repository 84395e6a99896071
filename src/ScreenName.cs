/// <summary>
/// AbstractScreen maps each value to the class name of its screen.
/// </summary>
public enum ScreenName
{
	CutScene,
	FirstTimeSurvivalWorld,
	GamePlay,
	MenuWorld,
	ScoreWorld
}
