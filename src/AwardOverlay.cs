/*
 * Slides a panel of per-level award icons onto the screen, fills each icon with that level's award
 * count, and adds those counts to running totals that go to SuperMeIntergration and are stored per
 * arena in ProgressModel. Awake parses the award XML once into a static table keyed by level id,
 * then records each icon's scene sprite and the panel's on-screen and off-screen positions.
 * OnShowStart fills the icons and submits the totals. DoShow slides the panel in and pops the
 * icons, OnShowComplete schedules an automatic close after showTime, and OnHideStart cancels that
 * timer and slides the panel back out.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Xml;

public class AwardOverlay : AbstractOverlay
{
	/// <summary>
	/// XML text; each child of the document's last node needs an "id" attribute and an "award"
	/// attribute holding comma-separated integers. It is read only by the first instance to run
	/// Awake.
	/// </summary>
	public UnityEngine.Object awardsXML;
	
	public tk2dSlicedSprite background;
	public tk2dSprite[] awards;
	public tk2dTextMesh[] awardGUINumbers;
	
	public float showDelay = 1f;
	public float showTime = 3f;
	
	Vector3 _startPosition, _endPosition;
	
	int[] _startingAwardIDs;
	
	/// <summary>
	/// Shared by every instance and filled once; until some instance has run Awake it stays null,
	/// and CanShowForArena returns false.
	/// </summary>
	static Dictionary<string, int[]> _awardData = null;
	
    public override void Awake()
    {
		base.Awake();
		
		// only load up awards once - it's static.
		if (_awardData == null)
		{
			_awardData = new Dictionary<string, int[]>();
			
			XmlDocument doc = new XmlDocument();
        	doc.LoadXml(awardsXML.ToString());
			// Level entries are taken from the document's last child node, so the award list must
			// be the final top-level node.
			XmlNode parent = doc.LastChild;	
			
	        foreach (XmlNode level in parent)
	        {
	            string[] values = level.Attributes["award"].InnerText.Split(','); // get the values of each level.
				
				int[] levelAwards = new int[values.Length];
				
			    for (int i = 0, l = levelAwards.Length; i < l; ++i)
				{
			    	// Convert.ToInt32 throws on a non-numeric value, so "3,0,1" gives {3, 0, 1}
			    	// but "3,x" stops parsing.
			    	levelAwards[i] = Convert.ToInt32(values[i]);
				}
				
				// Dictionary.Add throws on a repeated key, so each level id may appear only once
				// in the XML.
				_awardData.Add(level.Attributes["id"].InnerText, levelAwards);
			}
			
		}
		
		int index = 0, count = awards.Length;
		_startingAwardIDs = new int[count];
		
	    for (; index < count; ++index)
		{
	    	// Keeps the sprite each icon has in the scene, because OnShowStart swaps empty slots
	    	// to BlankAward and must restore the real sprite on a later show.
	    	_startingAwardIDs[index] = awards[index].spriteId;
		}

		
		_startPosition = background.transform.localPosition;
		// Off-screen spot is 2.2 half-widths (1.1 panel widths) to the left, so the panel clears
		// its own start position; with extents.x of 3 the x moves back by 6.6.
		_endPosition = new Vector3(_startPosition.x - (background.GetBounds().extents.x * 2.2f), _startPosition.y, _startPosition.z);
		background.transform.localPosition = _endPosition;
		
    }
	
	
	protected override void OnShowStart(bool animate)
	{
		string levelName = ArenaController.Instance.CurrentLevel.ToString();
		
		Debug.Log("Level at award startup: "+ArenaController.Instance.CurrentLevel.ToString());

		// An unknown level gets four zeros, which keeps indexes 0 to 3 below in range and shows
		// every icon blank.
		int[] levelAwards = (_awardData.ContainsKey(levelName)) ? _awardData[levelName] : new int[4];

		int i = 0, l = awards.Length;
	    for (; i < l; ++i)
		{
			tk2dSprite aw = awards[i];
			
			aw.gameObject.active = false;
			// Zero scale plus inactive objects let DoShow pop each icon in from nothing.
			aw.transform.localScale = new Vector3(0.0f, 0.0f, 1.0f);
			
			// A slot past the level's data, or with a count of 0, shows BlankAward with empty
			// text.
			if (i < levelAwards.Length && levelAwards[i] > 0)
			{
				aw.spriteId = _startingAwardIDs[i];
				awardGUINumbers[i].text = levelAwards[i].ToString();
				awardGUINumbers[i].Commit();
			}
			else
			{
				aw.spriteId = aw.GetSpriteIdByName("BlankAward");
				awardGUINumbers[i].text = "";
				awardGUINumbers[i].Commit();
			}
		}
			
		Debug.Log("--> SCORE "+Player.player.score.GetAwardScore());
		
		// Submit scores to M.e.
		int[] scores = ProgressModel.Instance.GetTotalScoresSubmitted();
		// Slot 0 adds the award score and slots 1 to 4 add the first four award counts, so
		// levelAwards needs at least four entries and the stored totals at least five.
		scores[0] += Player.player.score.GetAwardScore();
		scores[1] += levelAwards[0];
		scores[2] += levelAwards[1];
		scores[3] += levelAwards[2];
		scores[4] += levelAwards[3];
		
		SuperMeIntergration.SubmitScores(scores[0], scores[1], scores[2], scores[3], scores[4]);
		
		// Totals are stored against the current arena; CanShowForArena checks
		// GetArenaScoresSubmitted for that arena before offering this overlay again.
		ProgressModel.Instance.SetArenaScoresSubmitted(ArenaController.Instance.CurrentLevel, scores);
		
		// start the tween	
		if (animate)
		{
			background.transform.localPosition = _endPosition;
			SetCamerasEnabled(true);
			// Started by name so that OnHideStart can stop it with StopCoroutine("DoShow").
			StartCoroutine("DoShow");
		}
		else
		{
			background.transform.localPosition = _startPosition;
			base.OnShowStart(false);
		}
	}
	
	protected override void OnShowComplete()
	{
		base.OnShowComplete();
		// Closes itself after showTime seconds unless OnHideStart cancels this first.
		Invoke("AwardViewTimeout", showTime);
	}
	
	
	protected override void OnHideStart(bool animate)
	{
		CancelInvoke("AwardViewTimeout");
		StopCoroutine("DoShow");
		
		if (animate)
		{
			iTween.Stop(background.gameObject);
			// When the 0.4 s slide-out finishes, iTween calls OnHideComplete on this object.
			iTween.MoveTo(background.gameObject, iTween.Hash("time", 0.4f, "position", _endPosition, "islocal", true, "easetype", iTween.EaseType.easeInQuad, "oncomplete", "OnHideComplete", "oncompletetarget", this.gameObject));
		}
		else
		{
			base.OnHideStart(false);
		}
	}
	
	
	/// <summary>
	/// Waits showDelay, then tweens the panel in over 0.4 s, and that tween fires OnShowComplete.
	/// After another 0.4 s it enables the icons and scales each to 1, starting a new one every 0.1
	/// s. With the defaults and four icons, the panel lands at 1.4 s and the last icon starts at
	/// 1.7 s.
	/// </summary>
	IEnumerator DoShow()
	{
		yield return new WaitForSeconds(showDelay);
		
		iTween.Stop(background.gameObject);
		iTween.MoveTo(background.gameObject, iTween.Hash("time", 0.4f, "position", _startPosition, "islocal", true, "easetype", iTween.EaseType.easeOutQuad, "oncomplete", "OnShowComplete", "oncompletetarget", this.gameObject));
		
		yield return new WaitForSeconds(0.4f);
		
		foreach (tk2dSprite award in awards)
		{
			award.gameObject.active = true;
			iTween.Stop(award.gameObject);
			iTween.ScaleTo(award.gameObject, iTween.Hash("scale", new Vector3(1.0f, 1.0f, 1.0f), "time", 0.25f, "easetype", iTween.EaseType.easeOutBack));
			
			yield return new WaitForSeconds(0.1f);
		}
	}
	
	void AwardViewTimeout()
	{
		CloseThisOverlay();
	}
	
	
	/// <summary>
	/// True only when the award data is loaded, the arena's name matches a level id, and that
	/// arena's scores are not yet marked submitted.
	/// </summary>
	public static bool CanShowForArena(ArenaController.ArenaNumber arena)
	{
		return _awardData != null && _awardData.ContainsKey(arena.ToString()) && !ProgressModel.Instance.GetArenaScoresSubmitted(arena);
	}
	
}
