/*
 * Shows an ability's name and description as two text meshes that slide in from above and below
 * and then leave on a timer. Awake records each mesh's placed position as its shown position and a
 * point 3 units up or down as its hidden one, then snaps both to hidden. Show fills the text,
 * slides it in after .5 s, and schedules the slide out 4.8 s later.
 */
using UnityEngine;
using System.Collections.Generic;

public class AbilityText : MonoBehaviour 
{
	public tk2dTextMesh title;
	public tk2dTextMesh description;

	private Dictionary<Transform, Vector3> showPositions = new Dictionary<Transform, Vector3>();
	private Dictionary<Transform, Vector3> hidePositions = new Dictionary<Transform, Vector3>();

	void Awake()
	{
		showPositions.Add(title.transform, title.transform.localPosition);
		showPositions.Add(description.transform, description.transform.localPosition);
		
		hidePositions.Add(title.transform, title.transform.localPosition + Vector3.up * 3);
		hidePositions.Add(description.transform, description.transform.localPosition + Vector3.down * 3);
		
		Hide();
	}

	public void Show(PowerCopyVO vo)
	{
		// With no object or no description the previous text stays, but the animation still runs.
		if (vo != null && vo.description != null)
		{
			title.text = vo.name; 
			title.Commit();
			description.text = vo.description; 
			description.Commit();
		}	
		InvokeManager.Add(AnimateTextShow, .5f, true);	
	}
	
	private void AnimateTextShow()
	{		
		iTween.MoveTo(title.gameObject,iTween.Hash("position", showPositions[title.transform], "islocal", true, "time",.5f ,"delay",0,"easeType", iTween.EaseType.easeOutExpo, "ignoretimescale", true));
		iTween.MoveTo(description.gameObject,iTween.Hash("position",showPositions[description.transform],"islocal",true,"time",.5f ,"delay",0,"easeType", iTween.EaseType.easeOutExpo, "ignoretimescale", true));
		InvokeManager.Add(AnimateTextHide, 4.8f, true);
	}
	
	private void AnimateTextHide()
	{		
		iTween.MoveTo(title.gameObject,iTween.Hash("position",hidePositions[title.transform],"islocal",true,"time",.5f,"delay",0f,"easeType", iTween.EaseType.easeInExpo, "ignoretimescale", true));
		iTween.MoveTo(description.gameObject,iTween.Hash("position",hidePositions[description.transform],"islocal",true,"time",.5f,"delay",0f,"easeType", iTween.EaseType.easeInExpo, "ignoretimescale", true));	
	}
	
	/// <summary>
	/// Snaps without a tween, and any show or hide callback already scheduled is not cancelled.
	/// </summary>
	public void Hide()
	{
		title.transform.localPosition = hidePositions[title.transform];
		description.transform.localPosition = hidePositions[description.transform];
	}
}
