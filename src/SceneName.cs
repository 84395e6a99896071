/// <summary>
/// ToString gives the scene loaded, so MainGame loads "MainGame".
/// </summary>
public enum SceneName
{
	MainGame
}
