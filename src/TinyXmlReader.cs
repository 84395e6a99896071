/// <summary>
/// Walks an XML string one tag at a time, keeping a cursor between calls. Each Read finds the next
/// "&lt;...&gt;" pair and strips a leading "/" to mark a closing tag. For an opening tag it keeps
/// the trimmed text up to the next "&lt;" as content, so "&lt;a&gt; hi &lt;/a&gt;" gives tag "a"
/// with content "hi".
/// </summary>
public class TinyXmlReader
{
	int idx;
	public bool isOpeningTag;
	string xmlString = string.Empty;
	public string tagName = string.Empty;
	public string content = string.Empty;
	
	public TinyXmlReader (string newXmlString)
	{
		xmlString = newXmlString;
	}
	public bool Read()
	{
		// Find the next tag
		idx = xmlString.IndexOf("<", idx);
		if (idx == -1)
		{
			return false;
		}
		idx++;
		int end = xmlString.IndexOf(">", idx);
		if (end == -1)
		{
			return false;
		}
		
		tagName = xmlString.Substring(idx, end - idx);
		// The cursor is left on the '>' so the content substring starts at idx+1, and the next
		// search begins after this tag.
		idx = end;
		if (tagName.StartsWith("/"))
		{
			isOpeningTag = false;
			tagName = tagName.Remove(0, 1);
		}
		else
		{
			isOpeningTag = true;
		}
		
		// Determine whether or not our current element has content between its tags
		if (isOpeningTag == true)
		{
			int newopen = xmlString.IndexOf("<", idx);
			if (newopen == -1)
			{
				return false;
			}
			content = xmlString.Substring(idx+1, newopen-idx-1);
			content = content.Trim();
		}
		
		return true;
	}
	public bool Read(string endingTag)
	{
		var canRead = Read();
		// A false from here also means the closing tag named endingTag was reached, so a loop over
		// one element's children stops there.
		if (tagName == endingTag && isOpeningTag == false)
		{
			canRead = false;
		}
		return canRead;
	}
	public bool CheckContent(string tName)
	{
		if (isOpeningTag && tagName == tName && content.Length > 0)
		{
			return true;
		}
		return false;
	}
}
