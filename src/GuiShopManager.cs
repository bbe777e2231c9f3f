/// <summary>
/// The shop window: which shelf is shown, the tabs that switch shelves and the button that opens
/// the shop.
/// </summary>
public class GuiShopManager : GuiWindowManager
{
	public delegate void ChangeShopShelfHandler(ShopShelf oldShopShelf, ShopShelf newShopShelf);

	public ShopTabController tabController;
	public GuiWindowManager guiShopButtonManager;

	private ShopShelf _activeShopShelf;

	/// <summary>
	/// Fired only when another shelf becomes the active one.
	/// </summary>
	public event ChangeShopShelfHandler onChangeShopShelf;

	public override UITypes uiType
	{
		get { return UITypes.Shop; }
	}

	/// <summary>
	/// Set by a shelf when its tab shows it.
	/// </summary>
	public ShopShelf activeShopShelf
	{
		get
		{
			return _activeShopShelf;
		}
		set
		{
			if (_activeShopShelf == value)
			{
				return;
			}

			ShopShelf oldShopShelf = _activeShopShelf;
			_activeShopShelf = value;

			if (onChangeShopShelf != null)
			{
				onChangeShopShelf(oldShopShelf, value);
			}
		}
	}
}
