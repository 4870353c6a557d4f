// Stand-in for NGUI's UILabel: keeps its text for the host to print.
public class UILabel : UIWidget
{
	public string text = string.Empty;
}
