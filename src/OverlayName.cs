/// <summary>
/// AbstractOverlay maps each value to the class name of its overlay.
/// </summary>
public enum OverlayName
{
	Award,
	DoYouWantToRestartScreen,
	EndlessModeScore,
	Fade,
	FirstTimeEndlessMode,
	HelpMenu,
	OptionsMenu,
	Pause,
	SplashScreen,
	StoryMenu,
	TitleMenu
}
