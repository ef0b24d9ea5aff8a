// Stands in for NGUI's UILabel: its text (shown by UIScreen.Dump).
public class UILabel : UIWidget {
	public string text = "";
}
