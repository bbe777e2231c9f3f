/// <summary>
/// Render queue numbers per layer; game layers sit between Transparent 3000 and Overlay 4000, and
/// lower numbers draw first, so Roof 3100 draws before Flying 3600.
/// </summary>
public static class RenderQueue
{
	public const int Background 	= 1000;
	public const int Roof 			= 3100;
	public const int Boxes 			= 3200;
	public const int Items 			= 3300;
	public const int Tools 			= 3350;
	public const int StateIcons 	= 3400;
	public const int Ground 		= 3500;
	public const int GroundIcons 	= 3550;
	public const int Flying 		= 3600;
	public const int FlyingIcons 	= 3650;
	public const int Geometry 		= 2000;
	public const int Transparent	= 3000;
	public const int Menu			= 3900;
	public const int Overlay		= 4000;
}
