/*
 * Holds label and sprite references for one product line's counts and icons.
 */
using UnityEngine;

public class SingleBoxProductLine : MonoBehaviour
{
	public UILabel labelCountProduct;

	public UISprite spriteIconProduct;

	public UILabel labelCount_1;

	public UISprite spriteIcon_1;
}
