// Stands in for NGUI's (old) UIFilledSprite: a sprite filled to a fraction, e.g. a progress bar.
public class UIFilledSprite : UISprite {
	public float fillAmount = 1f;
}
