/// <summary>
/// Request, posted with a SceneName, loads that scene unless already loaded.
/// </summary>
public enum SceneMessage
{
	Request
}
