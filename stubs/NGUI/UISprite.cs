// Stands in for NGUI's UISprite: the name of the atlas sprite it shows (shown by UIScreen.Dump).
public class UISprite : UIWidget {
	public string spriteName;
}
