/// <summary>
/// Gives tips a shop item's level and price captions, plus the ShopItem component found on the same
/// object in Awake.
/// </summary>
public class ShopItemDataModel : GODataModel
{
	public string titleLevel;

	public string titlePrice;

	public ShopItem shopItem
	{
		get
		{
			return this._shopItem;
		}
	}

	private void Awake()
	{
		this._shopItem = base.GetComponent<ShopItem>();
	}

	private ShopItem _shopItem;
}
