/*
 * Shows how full a basket is, in two views, each time the tool's slider data changes. A 2D sprite
 * is shrunk to near zero when the basket is empty and swapped to the sprite set for the gathered
 * fruit or product. A 3D stack of renderers has its first N enabled in proportion to the fill. The
 * 3D stack comes from a fill prefab loaded per fruit or product family, attached under the
 * basket's 3D renderer, cached by family and reused while the gathered product stays the same. Two
 * flags make each view pick its look once per fill, and again only after the basket has emptied.
 */
using UnityEngine;
using System.Text;
using System.Collections.Generic;

/// <summary>
/// Data for one fill look: the renderers switched on level by level, plus the product type and
/// components that _GetLevel compares to decide whether a level still fits.
/// </summary>
[System.Serializable]
public class BasketFilledLevel
{
	public Renderer[] levels;
	/// <summary>
	/// Optional companions to levels, switched together with them by index; an empty array means
	/// there are none.
	/// </summary>
	public Renderer[] levelsAdditive2D;
	public Service.FruitTypes fruit = Service.FruitTypes.None;
	public Service.FruitFamilyTypes fruitFamily;
	public Service.ProductTypes productType = Service.ProductTypes.None;
	public ProductComponent[] components;

	[HideInInspector]
	public Service.ProductFamilyTypes productFamily;
}

public class BasketFilledViewController : FilledViewController
{
	public AlphaEffect alphaEffect;
	public List<Service.FruitTypes> allowedSimpleFruits;
	public List<Service.ProductTypes> allowedProducts;
	public List<BasketFilledLevel> filledGroups = new List<BasketFilledLevel>();


	public tk2dSprite spriteFilled;

	private BasketFilledLevel _level = null;

	/// <summary>
	/// The level currently shown. It is null when the gathered product is not in allowedProducts or
	/// no fill prefab could be made, and then _Update3DFilled does nothing.
	/// </summary>
	private BasketFilledLevelController _filledLevel = null;
	public BasketFilledLevelController filledLevel
	{
		get
		{
			return _filledLevel;
		}
		set
		{
			_filledLevel = value;
		}
	}

	private Basket _basket = null;

	private Service.ProductTypes _product = Service.ProductTypes.None;
	private Service.FruitTypes _fruit = Service.FruitTypes.None;

	/// <summary>
	/// True when the view must pick its look on the next non-empty update; set back to true
	/// whenever the basket is seen empty.
	/// </summary>
	private bool _init2d = true;
	private bool _init3d = true;

	/// <summary>
	/// Holds one fill instance per family, created on first need and kept for the life of this
	/// component.
	/// </summary>
	private Dictionary<Service.FruitFamilyTypes, BasketFilledLevelController> _repoFruitsLevels = new Dictionary<Service.FruitFamilyTypes, BasketFilledLevelController>();
	private Dictionary<Service.ProductFamilyTypes, BasketFilledLevelController> _repoProductsLevels = new Dictionary<Service.ProductFamilyTypes, BasketFilledLevelController>();

	/// <summary>
	/// Replaces the base handler, so the base filledLevels scaling does not run here. The base
	/// still subscribes this handler only when filledLevels is non-empty.
	/// </summary>
	protected override void UpdateSliderDataHandler()
	{
		_Update2DFilled();
		_Update3DFilled();
	}

	private void _Update3DFilled()
	{
		if(tool.filled > 0)
			_Init3D();
		else
			_init3d = true;
		
		if(filledLevel == null)
			return;

		float max = tool.capacity;
		float filled = tool.filled;

		// Rounded with an extra 0.1 so that exact halves round up. With filled 5, capacity 10 and
		// 5 levels, 2.5 + 0.1 shows 3 levels, where rounding to even would give 2. An empty basket
		// adds nothing and shows none.
		int index = System.Convert.ToInt32((filled * filledLevel.filledLevel.levels.Length / max) + ((filled == 0) ? 0f : 0.1f));
		for(int i = 0; i < filledLevel.filledLevel.levels.Length; i++)
		{
			if(i < index)
				filledLevel.filledLevel.levels[i].enabled = true;
			else
				filledLevel.filledLevel.levels[i].enabled = false;
			
			// levelsAdditive2D is indexed with the same i as levels, and null entries are skipped.
			if(filledLevel.filledLevel.levelsAdditive2D.Length > 0 && filledLevel.filledLevel.levelsAdditive2D[i] != null)
			{
				if(i < index)
					filledLevel.filledLevel.levelsAdditive2D[i].enabled = true;
				else
					filledLevel.filledLevel.levelsAdditive2D[i].enabled = false;
			}
		}
	}

	private void _Update2DFilled()
	{
		if(spriteFilled == null)
			return;

		float filled = tool.filled;

		if(filled > 0f)
		{
			spriteFilled.transform.localScale = Vector3.one;

			_Init2D();

		}
		else
		{
			// Hides the sprite by scale while the basket is empty; the flag makes the next fill
			// choose the sprite again.
			spriteFilled.transform.localScale = GuiWindowManager.__vectorAlmostZero;
			_init2d = true;
		}
		
	}

	private void _Init2D()
	{
		if(!_init2d)
			return;
		
		// The flag is cleared before the checks below, so a missing settings manager or basket is
		// not retried until the basket empties again.
		_init2d = false;

		var fruitSettingsManager = Service.GameService.instance.fruitSettingsManager;
		if(fruitSettingsManager == null)
			return;

		if(_basket == null)
			return;


		tk2dSpriteCollection spriteCollection = null;
		string spriteName = null;

		// Reads the first gathered product and its first component, so the basket must hold at
		// least one of each whenever filled is above zero.
		var product = _basket.gatheredProducts[0].productType;
		var fruit = _basket.gatheredProducts[0].fruitComponents[0].componentType;

		// Settings are looked up only when the fruit or product changed since the last pick.
		// Otherwise spriteCollection stays null and the sprite is left as it is.
		if(fruit != _fruit || product != _product)
		{
			// A simple fruit takes its sprite from the fruit's settings; any other product takes
			// it from the product's settings.
			if(product == Service.ProductTypes.SimpleFruit)
			{
				var fruitSettings = fruitSettingsManager.GetSettings(fruit);
				if(fruitSettings != null)
				{
					spriteCollection = fruitSettings.basketSettings.spriteCollection;
					spriteName = fruitSettings.basketSettings.spriteName;
				}
			}
			else
			{
				var productSettings = fruitSettingsManager.GetSettings(_basket.gatheredProducts[0].productType);
				if(productSettings != null)
				{
					spriteCollection = productSettings.basketSettings.spriteCollection;
					spriteName = productSettings.basketSettings.spriteName;
				}
			}
		}
		_product = product;
		_fruit = fruit;

		if(spriteCollection != null && !string.IsNullOrEmpty(spriteName))
			spriteFilled.SwitchCollectionAndSprite(spriteCollection.spriteCollection, spriteCollection.spriteCollection.GetSpriteIdByName(spriteName));
		
	}

	private void _Init3D()
	{
		if(!_init3d)
			return;

		if(_basket == null)
			return;
		
		// Cleared only after the basket check, unlike _Init2D, so a missing basket is retried on
		// the next update.
		_init3d = false;

		var type = _basket.gatheredProducts[0].productType;
		var components = _basket.gatheredProducts[0].fruitComponents.ToArray();

		// Returns the current level again, a cached or new level for another family, or null.
		filledLevel = _GetLevel(type, components, filledLevel);

		if(filledLevel != null)
		{
			// A newly chosen level starts fully hidden, and _Update3DFilled turns on the right
			// count in the same update.
			for(int i = 0; i < filledLevel.filledLevel.levels.Length; i++)
			{
				filledLevel.filledLevel.levels[i].enabled = false;

				if(filledLevel.filledLevel.levelsAdditive2D.Length > 0 && filledLevel.filledLevel.levelsAdditive2D[i] != null)
					filledLevel.filledLevel.levelsAdditive2D[i].enabled = false;
			}
		}
	}

	private BasketFilledLevelController _GetLevel(Service.ProductTypes productType, ProductComponent[] components, BasketFilledLevelController current)
	{
		// Keeps the current level when the product type matches and BaseQuest.SCheckComponents
		// accepts its components against the gathered ones.
		if(current != null && current.filledLevel.productType == productType && BaseQuest.SCheckComponents(current.filledLevel.components, components, false))
		{
			return current;
		}

		if(!allowedProducts.Contains(productType))
			return null;

		BasketFilledLevelController level = null;

		// Simple fruit are grouped by the family of their first component, and other products by
		// product family, each in its own cache.
		if(productType == Service.ProductTypes.SimpleFruit)
		{
			var fruit = components[0].componentType;
			var fruitFamiliy = Service.GameService.instance.fruitSettingsManager.GetFamily(fruit);

			if(!_repoFruitsLevels.TryGetValue(fruitFamiliy, out level))
			{
				// The prefab name is the family's enum name followed by .fill.prefab.
				level = _CreateFill(fruitFamiliy.ToString() + ".fill.prefab");
				// A failed load is not cached, so the same family is tried again on the next pick.
				if(level != null)
					_repoFruitsLevels.Add(fruitFamiliy, level);
			}
		}
		else
		{
			var productFamily = Service.GameService.instance.fruitSettingsManager.GetFamily(productType);

			if(!_repoProductsLevels.TryGetValue(productFamily, out level))
			{
				level = _CreateFill(productFamily.ToString() + ".fill.prefab");
				if(level != null)
					_repoProductsLevels.Add(productFamily, level);
			}
		}

		return level;
	}
	
	private string _Components2String(ProductComponent[] components)
	{
		var list = new List<string>(components.Length);

		foreach(var component in components)
			list.Add("." + component.componentType.ToString());
		list.Sort();

		var builder = new StringBuilder();

		foreach(var str in list)
			builder.Append(str);
		return builder.ToString();
	}

	private BasketFilledLevelController _CreateFill(string prefabName)
	{
		BasketFilledLevelController levelObj = null;

		// Any exception while loading, parenting or getting the component leaves levelObj null,
		// and null is returned.
		try
		{
			var prefab = Service.ResourcesService.instance.resourceManager.LoadFromResources(prefabName) as GameObject;

			// The fill is attached under the basket's 3D renderer with identity local position,
			// scale and rotation.
			prefab.transform.parent = _basket._3dRenderer.transform;
			
			prefab.transform.localPosition = Vector3.zero;
			prefab.transform.localScale = Vector3.one;
			prefab.transform.localEulerAngles = Vector3.zero;
			
			Utils.GetValidatedComponent(prefab, out levelObj);
		}
		catch(System.Exception)
		{
		}

		if(alphaEffect == null || levelObj == null)
			return levelObj;

		if(levelObj.filledLevel.levels != null)
		{
			var list = null as List<Renderer>;

			// New renderers are appended after any the alpha effect already has. Since fills are
			// cached, each family's renderers are added once, when its prefab is created.
			if(alphaEffect.renderers != null && alphaEffect.renderers.Length > 0)
				list = new List<Renderer>(alphaEffect.renderers);
			else
				list = new List<Renderer>(levelObj.filledLevel.levels.Length);
			
			list.AddRange(levelObj.filledLevel.levels);

			if(levelObj.filledLevel.levelsAdditive2D != null)
				list.AddRange(levelObj.filledLevel.levelsAdditive2D);
			
			alphaEffect.renderers = list.ToArray();
		}

		return levelObj;
	}

	protected override void Start ()
	{
		// _basket must be set before base.Start, which may call UpdateSliderDataHandler at once.
		_basket = tool as Basket;
		
		base.Start();
	}

	public override void ComponentStageInit ()
	{
		// Set before the base call for the same reason, since base.ComponentStageInit runs the
		// first update.
		_basket = tool as Basket;

		base.ComponentStageInit ();
	}
}
