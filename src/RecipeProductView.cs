/*
 * Holds the widgets showing a recipe's output icon, count and price.
 */
using UnityEngine;
using System;

[Serializable]
public class RecipeProductView
{
	public UISprite spriteIcon;
	public UILabel labelCount;
	public UILabel labelPrice;
}
