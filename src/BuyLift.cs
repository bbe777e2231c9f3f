/*
 * Sells a fixed batch of one fruit type through a lift animation and shows a filled box sprite
 * while the lift holds goods. The sell-lift animation controller drives it: at the half-way point
 * of the return animation the lift is filled to capacity, and at the end a ProduceProduct game
 * event is fired for that batch. The filled property shows or hides the box sprite as the count
 * changes, and _Start sets the initial sprite and the price label.
 */
using UnityEngine;

using Service;

public class BuyLift : BaseBehaviour{
	public SellLiftAnimationController sellLiftAnimationController;
	public UILabel price;
	public TimeState stateUsed;

	public tk2dSprite spriteInbox;
	[SerializeField]
	private int _filled = 0;
	public int capacity = 3;
	public Service.FruitTypes type;

	/// <summary>
	/// Calls ShowInbox only when the count moves between zero and non-zero. For example, 0→3 shows
	/// the box, 3→2 makes no call and 2→0 hides it.
	/// </summary>
	public int filled { get { return _filled; } set
        {
            if (_filled != value)
            {
                if (_filled == 0)
                    if (value > 0)
                        ShowInbox(true);
                if (_filled > 0)
                    if (value == 0)
                        ShowInbox(false);
                _filled = value;
            }
        }
	}

	/// <summary>
	/// Hiding only disables the renderer. Showing swaps the sprite to the box sprite configured for
	/// this fruit type, but only when the settings manager and the settings for that type exist.
	/// </summary>
	public void ShowInbox(bool show){
		if (spriteInbox == null)
		    return;

        if (!show)
        {
            spriteInbox.renderer.enabled = false;
            return;
        }

        spriteInbox.renderer.enabled = true;
        if (Service.GameService.instance.fruitSettingsManager != null)
        {
            FruitSettings _fruitSettings = Service.GameService.instance.fruitSettingsManager.GetSettings(type);
            if (_fruitSettings != null)
                spriteInbox.SwitchCollectionAndSprite(_fruitSettings.boxSettings.spriteCollection.spriteCollection, _fruitSettings.boxSettings.spriteCollection.spriteCollection.GetSpriteIdByName(_fruitSettings.boxSettings.spriteName));
        }
	}

	/// <summary>
	/// Runs at the half-way point of the return animation, so the box appears full before the
	/// animation ends.
	/// </summary>
	private void MiddleHandler()
	{
            filled = capacity;
	}

	private void EndHandler()
	{
		// Reports a batch of capacity simple fruits, made of one component of this lift's fruit
		// type.
		GameEvent aGameEvent = new GameEvent(GameEventTypes.ProduceProduct, GameEventCategories.Produce);
		aGameEvent.productType = ProductTypes.SimpleFruit;
		aGameEvent.count = capacity;
		aGameEvent.components = new ProductComponent[1];
		aGameEvent.components[0] = new ProductComponent();
		aGameEvent.components[0].componentType = type;
		aGameEvent.components[0].count = 1;

		Service.GameService.instance.gameProgress.eventDispatcher.FireGameEvent(aGameEvent);
	}

	protected override void _Start()
	{
        base._Start();
		if (sellLiftAnimationController != null)
		{
			sellLiftAnimationController.onHalfReturnAnimation += MiddleHandler;
			sellLiftAnimationController.onReturnAnimation += EndHandler;
		}
		if (filled == 0)
			ShowInbox(false);
		else
			ShowInbox(true);
        if (price != null)
            price.text = Mathf.RoundToInt(Service.ShopService.instance.priceManager.GetProductSinglePrice(type) * capacity).ToString();
	}
}
