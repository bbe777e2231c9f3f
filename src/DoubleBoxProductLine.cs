/*
 * Extends the single-box product line with a second count label and a second icon sprite.
 */
using UnityEngine;

public class DoubleBoxProductLine : SingleBoxProductLine
{
	public UILabel labelCount_2;

	public UISprite spriteIcon_2;
}
