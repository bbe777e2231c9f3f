/*
 * For each product to buy, exports its description and then its name, skipping empty ones. Without
 * a PriceManager found in Awake, texts is empty.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class PriceManagerLocalizer : BaseLocalizer
{
	private PriceManager _priceManager;

	public override List<string> texts
	{
		get
		{
			if (_priceManager != null)
			{
				// Capacity is twice the product count, since each product adds at most two
				// strings.
				List<string> texts = new List<string>(_priceManager.productsToBuy.Length * 2);
				foreach (ProductBuyDescriptor desc in _priceManager.productsToBuy)
				{
					if (!string.IsNullOrEmpty(desc.description))
					{
						texts.Add(desc.description);
					}
					if (!string.IsNullOrEmpty(desc.name))
					{
						texts.Add(desc.name);
					}
				}
				return texts;
			}
			return base.texts;
		}
	}

	private void Awake()
	{
		_priceManager = GetComponent<PriceManager>();
	}
}
