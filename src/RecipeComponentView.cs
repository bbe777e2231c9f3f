/*
 * Shows one recipe ingredient as an icon and a current/target label, coloured with the completed
 * colour when the counts match and with the base colour otherwise.
 */
using System;
using UnityEngine;

using Service;

[Serializable]
public class RecipeComponentView : IRecipeComponentView
{
	public UISprite spriteIcon;
	public UILabel labelStatistic;
	public Color _baseColor = new Color(158.0f, 71.0f, 23.0f, 255.0f);
	public Color _completedColor = Color.green;
	private bool _inited = true;

	public Color baseColor
	{
		get
		{
			_InitBaseColor();
			return _baseColor;
		}
	}

	public void UpdateStatistic(int currentCount, int targetCount)
	{
		if (labelStatistic != null) {
			// Only an exact match counts as complete, so 4/3 gets the base colour.
			if (currentCount == targetCount) {
				_InitBaseColor();
				labelStatistic.color = _completedColor;
			}
			else {
				labelStatistic.color = baseColor;
			}
			labelStatistic.text = currentCount + "/" + targetCount;
		}
	}

	private void _InitBaseColor()
	{
		if (_inited) {
			return;
		}
		_inited = true;
		_baseColor = labelStatistic.color;
	}
}
