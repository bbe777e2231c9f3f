/*
 * Describes one tip's content and layout: an icon sprite from a sprite collection, the title and
 * description texts with their positions, scales and line widths, the background and icon
 * placement, and the delays for appearing and disappearing on mouse enter and exit. It has no
 * behaviour of its own.
 */
using UnityEngine;

public class TipsDefinition : BaseBehaviour {

	public tk2dSpriteCollection spriteCollection;
	public int spriteId;
	
	public Vector3 tipsScale = Vector3.one;
	public Vector3 tipsPosition = new Vector3(-136.9054f,111.2357f,0);
	
	public string tipsTitle = "title";
	public Vector3 titlePosition = new Vector3(19.25233f,12.83488f,0);
	public Vector3 titleScale = new Vector3(16f,16f,0);
	public int titleLineWidth = 100;
	
	public string tipsDescription = "description";
	public Vector3 descriptionPosition = new Vector3(-8.556595f,-21.39146f,0);
	public Vector3 descriptionScale = new Vector3(16f,16f,0);
	public int descriptionLineWidth = 130;
	
	public float appearMouseEnterTime = 0f;
	public float disappearMouseExitTime = 0f;
	
	public Vector3 backgroundScale = new Vector3(150f,120f,0);
	public Vector3 backgroundPosition = new Vector3(57.75699f,-36.36549f,0f);
	
	public Vector3 iconScale = new Vector3(192f,192f,0);
	public Vector3 iconPosition = new Vector3(0,0,0);
	
	/// <summary>
	/// Defaults to 99 × 60 = 5940.
	/// </summary>
	public float autoDisappearMouseEnterTime = 99*60f;
}
