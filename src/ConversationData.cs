using UnityEngine;

/// <summary>
/// One line of a conversation: who says it, their face sprite, the text and the next line's id.
/// </summary>
public class ConversationData
{
	public string Name;
	public string SpriteName;
	public string Text;
	public string NextId;

	public ConversationData(string name, string spriteName, string text, string nextId)
	{
		Name = name;
		SpriteName = spriteName;
		Text = text;
		NextId = nextId;
	}
}
