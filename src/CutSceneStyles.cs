// Which cut scene to play: the story intro, the lost-level, won-level and completed-story scenes.
public enum CutSceneStyles
{
	IntroFromMenu,
	LostLevel,
	WonLastLevel,
	CompletedStory
}
