/*
 * Tip for a basket tool. At init it keeps the model's tool as a Basket; each time it is shown, the
 * title becomes the first gathered product's description, or the tool name when nothing has been
 * gathered.
 */
using UnityEngine;

public class BasketTips : ToolTips
{
	public override void ShowTips()
	{
		this._UpdateView();
		base.ShowTips();
	}

	protected override void _CustomInit()
	{
		// Null when the tool is not a Basket, in which case _UpdateView leaves the title alone.
		this._basket = (this._model._tool as Basket);
		this._UpdateView();
	}

	private void _UpdateView()
	{
		if (this._basket == null)
		{
			return;
		}
		if (this._basket.gatheredProducts != null && this._basket.gatheredProducts.Count > 0)
		{
			this.labelTitle.text = this._basket.gatheredProducts[0].description;
		}
		else
		{
			this.labelTitle.text = this._model.toolName;
		}
	}

	private Basket _basket;
}
