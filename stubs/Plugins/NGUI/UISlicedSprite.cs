// Stand-in of NGUI (UI plug-in): UISlicedSprite, a sprite stretched by its borders.
public class UISlicedSprite : UISprite
{
}
