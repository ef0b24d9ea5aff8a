// Stands in for NGUI's UITexture (a widget showing a whole texture); no texture is drawn here.
public class UITexture : UIWidget {
}
