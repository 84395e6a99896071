/*
 * A level-select button that shows its arena's title and best score once story progress has
 * reached that arena, and hides all its child renderers otherwise.
 */
using UnityEngine;

public class LoadArenaButton : SpriteButton {
	
	public tk2dTextMesh levelName;
	public tk2dTextMesh bestScore;
	public ArenaController.ArenaNumber arena;
	
	private Renderer[] _renderers;

	protected override void Awake()
	{
		_renderers = GetComponentsInChildren<Renderer>();
		base.Awake();
	}


	internal void OnShowStart(bool animate)
	{
		if(ProgressModel.Instance.GetStoryLevel() >= arena)
		{
			foreach(Renderer renderer in _renderers)
			{
				renderer.enabled = true;
			}

			levelName.text = TextModel.Instance.GetLevelTitle(arena);
			levelName.Commit();

			// N0 adds digit grouping with no decimals, so 12345 shows as 12,345 in English
			// cultures.
			bestScore.text = string.Format ("Best Score: {0:N0}", ProgressModel.Instance.GetBestAwardScoreForLevel(arena));
			bestScore.Commit();
		}
		else
		{
			foreach(Renderer renderer in _renderers)
			{
				renderer.enabled = false;
			}
		}
	}
}
