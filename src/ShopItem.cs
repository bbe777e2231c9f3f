/*
 * Drives one shop slot's UI from a ShopLot model: title, icon, count, price with its currency
 * icon, and a locked or unlocked look. Assigning model subscribes to the lot's data updates and
 * starts a coroutine that fills the UI after the frame ends, captures the original atlases, sprite
 * names and title colour, and refreshes state. The locked state decides which currency listener
 * sits on the game-progress dispatcher: the buy currency when unlocked, the unlock currency when
 * locked. Those listeners recolour the price and swap sprites to "_d" names when the balance is
 * below the target. Clicks on the attached MouseDispatcher buy the lot.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ShopItem : BaseBehaviour
{
	public UILabel title;

	public UILabel price;

	public UILabel count;

	public UISprite icon;

	public UISprite iconCurrency;

	public UISprite spriteLocked;

	public UISprite spriteBackground;

	/// <summary>
	/// Title colour while the item is locked; _ChangeColorText applies it to price and count as
	/// well.
	/// </summary>
	[HideInInspector]
	public Color colorTextLocked = new Color(242f / 255f, 218f / 255f, 175f / 255f, 1f);

	public Color colorAllow = Color.green;

	public Color colorDisallow = Color.red;

	private ShopLot _shopLot;

	private ShopShelf _shopShelf;

	private MouseDispatcher _mouseDispatcher;

	/// <summary>
	/// Starts true, so the first assignment of false through lockedItem triggers a state switch,
	/// while assigning true does not.
	/// </summary>
	private bool _lockedItem = true;

	private UIAtlas _baseAtlasIcon;

	private UIAtlas _baseAtlasIconMoney;

	private UIAtlas _baseAtlasSpriteBackground;

	/// <summary>
	/// This flag and _lockedHandlersWereAdded stop a currency listener from being registered twice,
	/// or removed when it was never added.
	/// </summary>
	private bool _handlersWereAdded;

	private bool _lockedHandlersWereAdded;

	/// <summary>
	/// True until the first UpdateItemState call; that first call never starts _InitModel, later
	/// ones do while the item is not initialised.
	/// </summary>
	private bool _firstLaunch = true;

	/// <summary>
	/// Set at the end of _InitModel and cleared whenever a new model is assigned; UpdateItemState
	/// switches state only while it is true.
	/// </summary>
	private bool _inited;

	private Color _baseColorTitle = Color.white;

	private bool _baseColorTitleCaptured;

	private string _baseIconSpriteName;

	private string _baseBackgroundSpriteName;

	/// <summary>
	/// Lazily captures the title's colour on first read.
	/// </summary>
	public Color baseColorTitle
	{
		get
		{
			if (!this._baseColorTitleCaptured)
			{
				this._baseColorTitle = this.title.color;
				this._baseColorTitleCaptured = true;
			}
			return this._baseColorTitle;
		}
	}

	/// <summary>
	/// Each base* getter caches the widget's current atlas or sprite name on first read and keeps
	/// it for the item's lifetime, even when another model is assigned later.
	/// </summary>
	public UIAtlas baseAtlasIcon
	{
		get
		{
			if (this._baseAtlasIcon == null)
			{
				this._baseAtlasIcon = this.icon.atlas;
			}
			return this._baseAtlasIcon;
		}
	}

	public UIAtlas baseAtlasIconMoney
	{
		get
		{
			if (this._baseAtlasIconMoney == null)
			{
				this._baseAtlasIconMoney = this.iconCurrency.atlas;
			}
			return this._baseAtlasIconMoney;
		}
	}

	public UIAtlas baseAtlasSpriteBackground
	{
		get
		{
			if (this._baseAtlasSpriteBackground == null)
			{
				this._baseAtlasSpriteBackground = this.spriteBackground.atlas;
			}
			return this._baseAtlasSpriteBackground;
		}
	}

	/// <summary>
	/// Holds the plain sprite name; appending "_d" selects the dimmed variant, so a base name X
	/// becomes X_d.
	/// </summary>
	public string baseIconSpriteName
	{
		get
		{
			if (this._baseIconSpriteName == null)
			{
				this._baseIconSpriteName = this.icon.spriteName;
			}
			return this._baseIconSpriteName;
		}
	}

	public string baseBackgroundSpriteName
	{
		get
		{
			if (this._baseBackgroundSpriteName == null)
			{
				this._baseBackgroundSpriteName = this.spriteBackground.spriteName;
			}
			return this._baseBackgroundSpriteName;
		}
	}

	public ShopShelf shopShelf
	{
		get
		{
			return this._shopShelf;
		}
		set
		{
			this._shopShelf = value;
		}
	}

	public ShopLot model
	{
		get
		{
			return this._shopLot;
		}
		set
		{
			// The old lot is unhooked only when its event has listeners. A null value is not
			// accepted, because the subscription below dereferences it.
			if (this._shopLot != null && this._shopLot.onDataUpdate != null)
			{
				this._shopLot.onDataUpdate -= this.OnDataUpdate;
			}
			this._shopLot = value;
			this._shopLot.onDataUpdate += this.OnDataUpdate;
			this._inited = false;
			base.StartCoroutine(this._InitModel());
		}
	}

	public bool lockedItem
	{
		get
		{
			return this._lockedItem;
		}
		set
		{
			bool changed = false;
			// Only a real change calls _SwitchItemState, so assigning the same value again neither
			// re-registers listeners nor recolours.
			if (this._lockedItem != value)
			{
				changed = true;
			}
			this._lockedItem = value;
			if (changed)
			{
				this._SwitchItemState(this._lockedItem);
			}
		}
	}

	public void ShowHelp()
	{
		base.StartCoroutine(this._ShowHelp());
	}

	public void UpdateItemState()
	{
		// Called from _Start, _InitModel, OnDataUpdate and ShopLockedItem.OnEnable. The first call
		// only clears _firstLaunch; a later call before initialisation starts _InitModel; once
		// initialised it reapplies the current locked state.
		if (!this._firstLaunch && !this._inited)
		{
			base.StartCoroutine(this._InitModel());
		}
		if (this._inited)
		{
			this._SwitchItemState(this._lockedItem);
		}
		if (this._firstLaunch)
		{
			this._firstLaunch = false;
		}
	}

	private IEnumerator _ShowHelp()
	{
		yield return base.StartCoroutine(this.sharedData.tutorialController.ShowHelp());
	}

	private IEnumerator _InitModel()
	{
		// Returns at once when already initialised, so callers can start this coroutine freely.
		if (this._inited)
		{
			yield break;
		}
		// Because the wait comes first, model changes made earlier in the same frame are already
		// visible when the descriptor is read.
		yield return new WaitForEndOfFrame();
		this.title.text = this.model.productBuyDescriptor.title;
		// A null descriptor atlas keeps the sprite's current atlas, and a null or empty icon name
		// keeps the current sprite.
		this.icon.atlas = (this.model.productBuyDescriptor.iconAtlas ?? this.icon.atlas);
		if (this.model.productBuyDescriptor.iconName != null && this.model.productBuyDescriptor.iconName.Length > 0)
		{
			this.icon.spriteName = this.model.productBuyDescriptor.iconName;
		}
		// Reading each base* getter here captures the originals before any "_d" name or locked
		// colour is applied.
		this._baseAtlasIcon = this.baseAtlasIcon;
		this._baseAtlasIconMoney = this.baseAtlasIconMoney;
		this._baseColorTitle = this.baseColorTitle;
		this._baseAtlasSpriteBackground = this.baseAtlasSpriteBackground;
		this._baseIconSpriteName = this.baseIconSpriteName;
		this._baseBackgroundSpriteName = this.baseBackgroundSpriteName;
		this.icon.MakePixelPerfect();
		this._inited = true;
		// For a groupCount of 3 the label reads "x3"; for 1 or less it stays empty.
		if (this.model.lot.groupCount > 1)
		{
			this.count.text = "x" + this.model.lot.groupCount;
		}
		else
		{
			this.count.text = string.Empty;
		}
		this.OnDataUpdate();
		this.UpdateItemState();
		yield break;
	}

	private void OnDataUpdate()
	{
		// A stock shelf shows no price. A locked lot with an unlock price other than -1 shows the
		// unlock price and currency. Every other case shows the buy price and currency.
		if (this.shopShelf != null && this.shopShelf.shelfType == ShelfTypes.Stock)
		{
			this.price.text = string.Empty;
		}
		else if (this.model.lockedLot && this.model.productBuyDescriptor.unlockPrice != -1f)
		{
			this._SetupIconCurrency(this.model.productBuyDescriptor.unlockCurrency);
			this.price.text = this.model.productBuyDescriptor.unlockPrice.ToString();
		}
		else
		{
			this._SetupIconCurrency(this.model.productBuyDescriptor.currency);
			this.price.text = this.model.price.ToString();
		}
		// Assigning lockedItem switches state only on a change; UpdateItemState then reapplies the
		// state anyway once initialised.
		this.lockedItem = this.model.lockedLot;
		this.UpdateItemState();
	}

	private void _SetupIconCurrency(Service.CurrencyTypes ct)
	{
		// Only Crystals has its own icon; Money, Stars and any other currency get the coin sprite.
		switch (ct)
		{
		case Service.CurrencyTypes.Crystals:
			this.iconCurrency.spriteName = "crystal_gui";
			break;
		case Service.CurrencyTypes.Money:
		case Service.CurrencyTypes.Stars:
		default:
			this.iconCurrency.spriteName = "coins_gui";
			break;
		}
	}

	private void OnBuy(int mBtnIndex)
	{
		if (this.model == null)
		{
			return;
		}
		// While a tutorial quest arrow locks actions and the tutorial controller's own arrow is
		// hidden, a click plays the can't-buy sound in place of buying.
		if (this.sharedData != null)
		{
			TutorialQuestRenderer tutorialQuestRenderer = Service.QuestsService.instance.tutorialQuestRenderer;
			if (tutorialQuestRenderer != null && tutorialQuestRenderer.isArrowShown && tutorialQuestRenderer.isLockedAction && !this.sharedData.tutorialController.isArrowShown)
			{
				Service.GameService.instance.soundManager.PlayClip(SoundTypes.CantBuy, false);
				return;
			}
		}
		this.model.Buy();
	}

	/// <summary>
	/// Reads the dispatcher slot for the currency, combines it with or removes from it the matching
	/// handler, and writes the result back. Delegate.Remove with a new delegate works because
	/// delegates for the same method and target compare equal. Currencies other than Money and
	/// Crystals register nothing.
	/// </summary>
	private void _Handlers_Dirty(Service.CurrencyTypes currency, bool addHandlers)
	{
		switch (currency)
		{
		case Service.CurrencyTypes.Money:
		{
			GameProgressEventDispatcher.DigitalDataHandler digitalDataHandler = Service.GameService.instance.gameProgress.eventDispatcher[Service.DigitalDataTypes.Level_Money];
			if (addHandlers)
			{
				Service.GameService.instance.gameProgress.eventDispatcher[Service.DigitalDataTypes.Level_Money] = (GameProgressEventDispatcher.DigitalDataHandler)Delegate.Combine(digitalDataHandler, new GameProgressEventDispatcher.DigitalDataHandler(this.OnMoneyValueChanges));
			}
			else
			{
				Service.GameService.instance.gameProgress.eventDispatcher[Service.DigitalDataTypes.Level_Money] = (GameProgressEventDispatcher.DigitalDataHandler)Delegate.Remove(digitalDataHandler, new GameProgressEventDispatcher.DigitalDataHandler(this.OnMoneyValueChanges));
			}
			break;
		}
		case Service.CurrencyTypes.Crystals:
		{
			GameProgressEventDispatcher.DigitalDataHandler digitalDataHandler = Service.GameService.instance.gameProgress.eventDispatcher[Service.DigitalDataTypes.Profile_Crystals];
			if (addHandlers)
			{
				Service.GameService.instance.gameProgress.eventDispatcher[Service.DigitalDataTypes.Profile_Crystals] = (GameProgressEventDispatcher.DigitalDataHandler)Delegate.Combine(digitalDataHandler, new GameProgressEventDispatcher.DigitalDataHandler(this.OnCrystalsValueChanges));
			}
			else
			{
				Service.GameService.instance.gameProgress.eventDispatcher[Service.DigitalDataTypes.Profile_Crystals] = (GameProgressEventDispatcher.DigitalDataHandler)Delegate.Remove(digitalDataHandler, new GameProgressEventDispatcher.DigitalDataHandler(this.OnCrystalsValueChanges));
			}
			break;
		}
		}
	}

	/// <summary>
	/// Skipped when the unlock currency equals the buy currency while _AddHandlers already
	/// listens to that currency, because a second listener would be added.
	/// </summary>
	private void _AddLockedHandlers()
	{
		if (this._lockedHandlersWereAdded)
		{
			return;
		}
		if (this.model.currency == this.model.productBuyDescriptor.unlockCurrency && this._handlersWereAdded)
		{
			return;
		}
		this._lockedHandlersWereAdded = true;
		this._Handlers_Dirty(this.model.productBuyDescriptor.unlockCurrency, true);
	}

	private void _RemoveLockedHandlers()
	{
		if (!this._lockedHandlersWereAdded)
		{
			return;
		}
		// Mirrors the add check, so a listener shared with _AddHandlers is left for
		// _RemoveHandlers to remove.
		if (this.model.currency == this.model.productBuyDescriptor.unlockCurrency && this._handlersWereAdded)
		{
			return;
		}
		this._lockedHandlersWereAdded = false;
		this._Handlers_Dirty(this.model.productBuyDescriptor.unlockCurrency, false);
	}

	private void _AddHandlers()
	{
		if (this._handlersWereAdded)
		{
			return;
		}
		this._handlersWereAdded = true;
		this._Handlers_Dirty(this.model.currency, true);
	}

	private void _RemoveHandlers()
	{
		if (!this._handlersWereAdded)
		{
			return;
		}
		this._handlersWereAdded = false;
		this._Handlers_Dirty(this.model.currency, false);
	}

	/// <summary>
	/// targetValue is the price to reach and newValue the new balance; with a price of 100, a
	/// balance of 120 counts as enough and 80 does not. An unlocked item swaps both sprites between
	/// plain and "_d" names and colours price and count. A locked item always shows "_d" sprites;
	/// with enough balance it recolours only the price to the allow colour, otherwise price and
	/// count get the disallow colour.
	/// </summary>
	private void OnCurrencyValueChanges(float targetValue, float oldValue, float newValue)
	{
		if (!this.lockedItem)
		{
			if (targetValue <= newValue)
			{
				this._ChangeIcon(this.icon, this._baseIconSpriteName);
				this._ChangeIcon(this.spriteBackground, this._baseBackgroundSpriteName);
				this._ChangeColor(this.colorAllow, false);
			}
			else
			{
				this._ChangeIcon(this.icon, this._baseIconSpriteName + "_d");
				this._ChangeIcon(this.spriteBackground, this._baseBackgroundSpriteName + "_d");
				this._ChangeColor(this.colorDisallow, false);
			}
		}
		else
		{
			if (targetValue <= newValue)
			{
				this._ChangeColor(this.colorAllow, true);
			}
			else
			{
				this._ChangeColor(this.colorDisallow, false);
			}
			this._ChangeIcon(this.icon, this._baseIconSpriteName + "_d");
			this._ChangeIcon(this.spriteBackground, this._baseBackgroundSpriteName + "_d");
		}
	}

	/// <summary>
	/// Uses the buy price when unlocked and the unlock price when locked; a locked lot with an
	/// unlock price of -1 leaves the UI as it is.
	/// </summary>
	private void OnMoneyValueChanges(Service.DigitalDataTypes dataType, float oldValue, float newValue)
	{
		if (!this.lockedItem)
		{
			this.OnCurrencyValueChanges((float)this.model.price, oldValue, newValue);
		}
		else if (this.model.productBuyDescriptor.unlockPrice != -1f)
		{
			this.OnCurrencyValueChanges(this.model.productBuyDescriptor.unlockPrice, oldValue, newValue);
		}
	}

	/// <summary>
	/// Same target selection as OnMoneyValueChanges, run on crystal balance changes.
	/// </summary>
	private void OnCrystalsValueChanges(Service.DigitalDataTypes dataType, float oldValue, float newValue)
	{
		if (!this.lockedItem)
		{
			this.OnCurrencyValueChanges((float)this.model.price, oldValue, newValue);
		}
		else if (this.model.productBuyDescriptor.unlockPrice != -1f)
		{
			this.OnCurrencyValueChanges(this.model.productBuyDescriptor.unlockPrice, oldValue, newValue);
		}
	}

	/// <summary>
	/// Does nothing when the sprite or atlas is null. With isLocked it tints the atlas's sprite
	/// material, which every sprite using that atlas shares.
	/// </summary>
	private void _SetupAtlas(UISprite target, UIAtlas atlas, Color color, bool isLocked)
	{
		if (atlas == null || target == null)
		{
			return;
		}
		if (isLocked)
		{
			atlas.spriteMaterial.SetColor("_Color", color);
		}
		target.atlas = atlas;
		target.OnUpdate();
	}

	private void _SwitchItemState(bool locked)
	{
		// Each branch removes the other state's listener before adding its own, then restores the
		// captured atlases, recolours from CheckPrice and sets the title colour.
		if (locked)
		{
			this._RemoveHandlers();
			this._AddLockedHandlers();
			this._SetupAtlas(this.icon, this.baseAtlasIcon, Color.white, false);
			this._SetupAtlas(this.iconCurrency, this.baseAtlasIconMoney, Color.white, false);
			this._SetupAtlas(this.spriteBackground, this.baseAtlasSpriteBackground, Color.white, false);
			this._ChangeColor();
			this._ChangeColorTitle();
		}
		else
		{
			this._RemoveLockedHandlers();
			this._AddHandlers();
			this._SetupAtlas(this.icon, this.baseAtlasIcon, Color.white, false);
			this._SetupAtlas(this.iconCurrency, this.baseAtlasIconMoney, Color.white, false);
			this._SetupAtlas(this.spriteBackground, this.baseAtlasSpriteBackground, Color.white, false);
			this._ChangeColor();
			this._ChangeColorTitle();
		}
		// The lock sprite and its children are active only while locked.
		this.spriteLocked.gameObject.SetActiveRecursively(locked);
	}

	private void _ChangeColorText()
	{
		this.price.color = this.colorTextLocked;
		this.count.color = this.colorTextLocked;
	}

	private void _ChangeColorTitle()
	{
		if (this.lockedItem)
		{
			this.title.color = this.colorTextLocked;
		}
		else
		{
			this.title.color = this.baseColorTitle;
		}
	}

	private void _ChangeColor()
	{
		// CheckPrice gives a one-off verdict, while the currency listeners update the look on each
		// balance change. A true result gives the allow colour and plain sprites, a false one the
		// disallow colour and "_d" sprites.
		if (this.model.CheckPrice())
		{
			this._ChangeColor(this.colorAllow, false);
			this._ChangeIcon(this.icon, this.baseIconSpriteName);
			this._ChangeIcon(this.spriteBackground, this.baseBackgroundSpriteName);
		}
		else
		{
			this._ChangeColor(this.colorDisallow, false);
			this._ChangeIcon(this.icon, this.baseIconSpriteName + "_d");
			this._ChangeIcon(this.spriteBackground, this.baseBackgroundSpriteName + "_d");
		}
	}

	private void _ChangeIcon(UISprite sprite, string spriteName)
	{
		if (sprite != null)
		{
			sprite.spriteName = spriteName;
			// MakePixelPerfect resizes the widget to the new sprite's native size.
			sprite.MakePixelPerfect();
		}
	}

	private void _ChangeColor(Color color, bool onlyPrice = false)
	{
		this.price.color = color;
		// With onlyPrice set, the count label keeps its current colour.
		if (!onlyPrice)
		{
			this.count.color = color;
		}
	}

	protected override void _Awake()
	{
		base._Awake();
		// Looked up on the same GameObject; without a MouseDispatcher, clicks never reach OnBuy.
		this._mouseDispatcher = base.GetComponent<MouseDispatcher>();
	}

	protected override void _Start()
	{
		base._Start();
		// Captures the title colour before a locked state can overwrite it with colorTextLocked.
		this._baseColorTitle = this.baseColorTitle;
		this.UpdateItemState();
		if (this._mouseDispatcher != null)
		{
			this._mouseDispatcher.onClick += this.OnBuy;
		}
	}

	/// <summary>
	/// Unsubscribes from the lot, the currency listeners and the click dispatcher so a destroyed item is not called back.
	/// </summary>
	protected override void _OnDestroy()
	{
		// Removal goes through the flag-checked methods, so listeners that were never added are
		// left alone.
		if (this._shopLot != null)
		{
			this._shopLot.onDataUpdate -= this.OnDataUpdate;
			this._RemoveHandlers();
			this._RemoveLockedHandlers();
		}
		if (this._mouseDispatcher != null)
		{
			this._mouseDispatcher.onClick -= this.OnBuy;
		}
		base._OnDestroy();
	}
}
