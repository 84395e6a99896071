/*
 * Animates the "Clearsight Combo" title. The first combo types it in one letter at a time. Every
 * combo shakes it and tints it between MinColor and MaxColor. A dropped combo or gameplay clear
 * turns it red, shrinks it and erases it letter by letter. Tutorial levels skip both handlers.
 */
using UnityEngine;
using System.Collections;

public class ChainTextText : MonoBehaviour 
{
	public Color MinColor = Color.blue;
	public Color MaxColor = Color.blue;

	tk2dTextMesh text;
	string initialText;
	
	void Awake()
	{
		text = GetComponent<tk2dTextMesh>();
		// Target string for IntroText; its length bounds the typing loop.
		initialText = "Clearsight Combo";
		
		Messenger<ScoreEvents, int, float>.addListener( ScoreEvents.OnComboUp, OnComboUp );
		Messenger<ScoreEvents>.addListener(ScoreEvents.OnComboDropped, OnComboDropped);        
        Messenger<HighLevelEvents>.addListener(HighLevelEvents.OnClearGameplayElements, OnComboDropped);
	}
	
	void Start()
	{
		text.color = Color.white;
		
		text.text = string.Empty;
		text.Commit();
	}

	void OnComboUp(int combonum, float durationToDropAfter)
	{
        if (ArenaController.Instance.CurrentLevel == ArenaController.ArenaNumber.TutorialLevel)
            return;

		iTween.Stop(gameObject);
		transform.rotation = Quaternion.identity;
		transform.localScale = Vector3.one;
		// Halts an erase in progress so a new combo does not keep losing letters.
		StopCoroutine("DropComboAnim");
		gameObject.ShakePosition(Vector3.one.FlatZ() * 0.025f, 0.125f, 0);
		transform.rotation = Quaternion.identity;
		// Only the first step of a chain types the title and pops it up from 0.1 scale; later
		// steps just shake and recolour.
		if(combonum == 1)
		{
			StartCoroutine("IntroText");
			gameObject.ScaleFrom(Vector3.one * 0.1f, 0.125f, 0, EaseType.easeOutElastic);
		}
		
		text.color = Color.Lerp(MinColor, MaxColor, combonum/5.0f);
		text.Commit();
	}
	
	void OnComboDropped()
	{
        if (ArenaController.Instance.CurrentLevel == ArenaController.ArenaNumber.TutorialLevel)
            return;
		
		StartCoroutine("DropComboAnim");
	}
	
	IEnumerator IntroText()
	{
		while(text.text != initialText)
		{
			// Each pass adds one character, so the 16-character title takes 16 steps of 0.075 s,
			// about 1.2 s.
			text.text = initialText.Substring(0, text.text.Length + 1);
			text.Commit();
			yield return new WaitForSeconds(0.075f);
		}
		
		text.text = initialText;
		
		yield return new WaitForSeconds(1);
	}
	
	
	IEnumerator DropComboAnim()
	{
		iTween.Stop(gameObject);
		transform.rotation = Quaternion.identity;
		transform.localScale = Vector3.one;
        gameObject.ScaleTo(Vector3.one * 0.25f, 0.5f, 0.5f, EaseType.easeOutCubic);
		gameObject.ShakePosition(Vector3.one.FlatZ() * 0.05f, 0.25f, 0);
		text.color = Color.red;
		text.Commit();
		
		// Removes one character every 0.075 s until empty; an already empty text skips the loop.
		while(text.text != string.Empty)
		{
			text.text = text.text.Remove(text.text.Length - 1);
			text.Commit();
			yield return new WaitForSeconds(0.075f);
		}
		
		yield return new WaitForSeconds(1);
		text.text = string.Empty;
		text.Commit();
	}
}
