/*
 * A shop-item tip: Init reads the product buy descriptor from the shop item's model and fills the
 * title, level, icon, description and price labels.
 */
using UnityEngine;
using Service;

// ==================================================================================== //
public class ShopItemTips : GOTips
{
	public UILabel	labelTitle;
	
	public UILabel	labelTitleLevel;
	public UILabel	labelLevel;
	
	public UISprite spriteIcon;
	public UILabel	labelDescription;
	public UILabel	labelTitlePrice;
	public UILabel	labelPrice;
	
	private ShopItemDataModel _model;
	// ------------------------------------------------------------------------------------ //
	/// <summary />
	public override GODataModel model
	{
		get
		{
			return _model;
		}
		set
		{
			_model = value as ShopItemDataModel;
			Init();
		}
	}
	// ==================================================================================== //
	/// <summary />
	public override void Init()
	{
		base.Init();

		ProductBuyDescriptor pbd	= _model.shopItem.model.productBuyDescriptor;
		labelTitle.text 			= _model.shopItem.model.productBuyDescriptor.name;
		
		// The level is shown as "level/maxLevel" (2 and 5 give "2/5") only when neither is -1.
		// Otherwise both level labels are emptied, so no text from a previous item remains.
		if(pbd.level != -1 && pbd.maxLevel != -1)
		{
			labelTitleLevel.text	= _model.titleLevel;
			labelLevel.text			= pbd.level + "/" + pbd.maxLevel;
		}
		else
		{
			labelTitleLevel.text = string.Empty;
			labelLevel.text = string.Empty;
		}
		
		spriteIcon.atlas 			= pbd.iconShopItemAtlas;
		spriteIcon.spriteName 		= pbd.iconShopItemName;
		labelDescription.text		= pbd.description;
		labelTitlePrice.text 		= _model.titlePrice;
		// The price shown is flexiblePrice.
		labelPrice.text				= pbd.flexiblePrice.ToString();		
	}	
}
