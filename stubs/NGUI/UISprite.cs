// Stand-in for NGUI's UISprite: keeps its sprite name for the host to print.
public class UISprite : UIWidget
{
	public string spriteName;
}
