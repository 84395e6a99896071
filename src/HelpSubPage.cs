using UnityEngine;


public enum HelpPageType
{
	Powers,
	Attacks,
	Movement
}


public class HelpSubPage : MonoBehaviour {
	
	// these two are relatively pointless, except to see on what page and type the help text is in the inspector window while editing.
	public HelpPageType helpPageType;
	public PageNumber pageNumber;
	
	public tk2dTextMesh TitleText;
	public tk2dTextMesh BodyText;
	
	public tk2dSprite PictureSprite;
	
	
	void Awake () {
		
		
	}
	
	// Use this for initialization
	void Start () {
		
		var texts = GetComponentsInChildren<tk2dTextMesh>();
		
		foreach (tk2dTextMesh m in texts)
		{
			if (Config.IsMobile())
			{
				m.text = m.text.Replace("LEFTCLICK", "TAP");
				m.text = m.text.Replace("LEFT CLICK", "TAP");
				m.text = m.text.Replace("Left Click", "TAP");
				m.text = m.text.Replace("RightClick", "Swipe");
				m.text = m.text.Replace("RIGHT CLICK", "SWIPE");
				m.text = m.text.Replace("Right Click or press Space", "Swipe across the screen");
				m.text = m.text.Replace("click", "tap");
				m.text = m.text.Replace("Click", "Tap");
				m.Commit();
			}
		}
	}
	
}
