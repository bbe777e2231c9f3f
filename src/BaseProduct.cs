/*
 * Describes a sellable product by its type, count, unit price, price scale, description and fruit
 * components. The copy constructor builds a new component list from the source's entries, so
 * adding to or removing from one list leaves the other alone. SoftEquals treats two products as
 * alike when their types match and BaseQuest.SCheckComponents accepts their components, ignoring
 * count, prices and description.
 */
using Service;
using System.Collections.Generic;

public class BaseProduct
{
	public List<ProductComponent> _fruitComponents;
	public float _singlePrice;
	public int _count;
	public string _description;
	public float _priceScale = 1.0f;
	public ProductTypes _productType = ProductTypes.None;

	public BaseProduct ()
	{
	}

	public BaseProduct(BaseProduct product)
	{
		_productType = product.productType;
		_count = product.count;
		_priceScale = product.priceScale;
		// Reading the source through its property turns a null list into an empty one instead of
		// throwing.
		_fruitComponents = new List<ProductComponent>(product.fruitComponents);
		_singlePrice = product.singlePrice;
		_description = product.description;
	}

	public List<ProductComponent> fruitComponents
	{
		get
		{
			// Created on first read, so callers never see null.
			if (_fruitComponents == null) {
				_fruitComponents = new List<ProductComponent>();
			}
			return _fruitComponents;
		}
		set
		{
			_fruitComponents = value;
		}
	}

	public float priceScale
	{
		get
		{
			return _priceScale;
		}
		set
		{
			_priceScale = value;
		}
	}

	public ProductTypes productType
	{
		get
		{
			return _productType;
		}
		set
		{
			_productType = value;
		}
	}

	public float singlePrice
	{
		get
		{
			return _singlePrice;
		}
		set
		{
			_singlePrice = value;
		}
	}

	public int count
	{
		get
		{
			return _count;
		}
		set
		{
			_count = value;
		}
	}

	public string description
	{
		get
		{
			return _description;
		}
		set
		{
			_description = value;
		}
	}

	public bool SoftEquals(BaseProduct obj)
	{
		if (obj == null) {
			return false;
		}
		if (obj == this) {
			return true;
		}

		if (obj.productType != productType) {
			return false;
		}

		if (!BaseQuest.SCheckComponents(fruitComponents.ToArray(), obj.fruitComponents.ToArray(), false)) {
			return false;
		}

		return true;
	}
}
