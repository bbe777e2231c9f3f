/*
 * Defines the parts of a recipe-driven factory. Product slots show a recipe's output and take
 * clicks. A renderer hands those slots out and takes them back, counting the free ones. Factory
 * input slots hold fruit up to a capacity, and recipe components track how much of their required
 * amount a slot holds. Data moves through events. Setting a RecipeFactorySlot property fires
 * onUpdateData, which each RecipeComponent bound by Init turns into a clamped count for its view.
 * FactoryProductsRenderer raises onFreeSlotsAppear with the old and new free count whenever a slot
 * is taken or released.
 */
using System;
using System.Linq;
using Service;
using UnityEngine;

/// <summary>
/// Inspector holder for the icon that _UpdateView shows or hides.
/// </summary>
[System.Serializable]
public class FactoryProductSlotViewSettings {
	public UISprite spriteIcon;
}
/// <summary>
/// Shows one product from a recipe. With no recipe it is free and hidden, even while held for a
/// running recipe. With a recipe it is free only when not held.
/// </summary>
public class FactoryProductSlot : ActionController {
    //~public variables
    public FactoryProductSlotViewSettings viewSettings;
    public BoxCollider boxCollider;

    //~private variables
    private Recipe _recipe;
    private RecipeFactory _factory;
    private bool _hold;
    private BaseProduct _baseProduct;
    private Effect _effect;
    
    //~get & set
    public bool free {
        get {
            if (_recipe == null)
                return true;
            return !_hold;
        }
    }

    /// <summary>
    /// Set to true by FactoryProductsRenderer.GetSlot and cleared by ReleaseSlot.
    /// </summary>
    public bool hold {
        get { return _hold; }
        set { _hold = value; }
    }

    public Recipe recipe {
        get { return _recipe; }
    }

    public RecipeFactory factory {
        get { return _factory; }
    }

    public BaseProduct baseProduct {
         get { return _baseProduct; }
    }
    //~methods
    public bool Init(Recipe recipe, RecipeFactory factory) {
        // The factory is stored even when the slot refuses the new recipe.
        _factory = factory;
        // A held slot with a recipe keeps its current recipe and only refreshes its view. The
        // caller gets false.
        if (free) {
            _recipe = recipe;

            if (_recipe == null) {
                //~ Clean ~//
                _baseProduct = null;
            } else {
                _baseProduct = new BaseProduct(recipe.baseProduct);
                // The product count comes from the recipe's productCount.
                _baseProduct.count = recipe.productCount;
            }
        } else {
            _UpdateView();
            return false;
        }
        _UpdateView();
        return true;
    }

    //~ Event handlers for undestandbility
    public override void ClickHandler(int mBtnIndex) {
        base.ClickHandler(mBtnIndex);
        // The base handler has already run; this slot's own handling is skipped while locked or
        // when updates are not allowed.
        if (Locked || !isAllowedUpdate)
            return;

        if (!added) {
            //~ bind out tool (basket or another) with this action
            if (mBtnIndex == 0 || mBtnIndex == -1) {
                AddTasks();
                return;
            }
        }
        // The right button in rotate mode aborts the task queue.
        if (mBtnIndex == 1 && GameService.instance.mode == GameModes.RotateMode) {
            _taskController.AbortTaskQueue();
        }
    }
    public override void PressHandler(bool isPressed, int mBtnIndex) {
        // Passes this slot as the source to the base overload; HoverHandler below does the same.
        PressHandler(isPressed, mBtnIndex, this);
    }
    public override void HoverHandler(bool isOver) {
        HoverHandler(isOver, this);
    }
    //~methods
    public override void AfterApply(global::AvailableAction action, float duration) {
        base.AfterApply(action, duration);
        //~ stop effect
        _ReleaseEffect();
    }
    /// <summary>
    /// Checks for null and clears the handle, so calling it when no effect is active does nothing.
    /// </summary>
    private void _ReleaseEffect() {
        if (_effect != null) {
            _effect.Stop();
            GameService.instance.effectManager.ReleaseEffect(_effect);
            _effect = null;
        }
    }
    private void _UpdateView() {
        // Releasing first means _effect is never overwritten while an older glow still plays.
        _ReleaseEffect();
        if (_recipe == null) {
            // With no recipe the icon, mouse dispatcher and collider are all off, so the slot can
            // be neither seen nor clicked.
            viewSettings.spriteIcon.enabled = false;
            mouseDispatcher.enabled = false;
            boxCollider.enabled = false;
        } else {
            viewSettings.spriteIcon.enabled = true;
            mouseDispatcher.enabled = true;
            boxCollider.enabled = true;

            //~ start pulse effect
            EffectManager effectManager = GameService.instance.effectManager;
            // The glow starts on every refresh with a recipe. AfterApply or the next refresh stops it.
            if (effectManager.GetEffect(EffectTypes.SelectionGlow, cachedTransform.position, out _effect))
                effectManager.PlayEffect(_effect);
        }
    }
    protected override void _Start() {
        base._Start();
        _UpdateView();
    }

    protected override PlayerHelpTipsTypes _HelpTipsType(ToolDescriptor[] toolDescriptors) {
        // Gives None as soon as any descriptor is a basket, and NeedBasket when the array is
        // non-empty with no basket. For example, [non-basket, basket] gives None and [non-basket]
        // gives NeedBasket; an empty array gives None.
        PlayerHelpTipsTypes type                        = PlayerHelpTipsTypes.None;
        foreach(ToolDescriptor td in toolDescriptors) {
                        if(!td.isBasket)
                                type                    = PlayerHelpTipsTypes.NeedBasket;
                        else {
                                type                    = PlayerHelpTipsTypes.None;
                                break;
                        }
                }
                return type;
        }

	#region BaseStage
	public override void ComponentStageInit() {
		base.ComponentStageInit();
		
		_UpdateView();
	}
	#endregion
}

public class FactoryProductsRenderer : MonoBehaviour {
    /// <summary>
    /// Receives the free-slot count before and after a change.
    /// </summary>
    public delegate void FreeSlotsAppearHandler(int oldValue, int newValue);

	#region ~public inspector variables
	public FactoryProductSlot[] slots;
	#endregion

	#region ~private variables
	private int _freeSlots;
	#endregion

	#region ~events
    private event FreeSlotsAppearHandler _onFreeSlotsAppear;
    public FreeSlotsAppearHandler onFreeSlotsAppear {
		get { return _onFreeSlotsAppear; }
		set { _onFreeSlotsAppear = value; }
	}
	#endregion

	#region ~properties
	public int freeSlots {
		get { return _freeSlots; }
	}
	#endregion

	#region ~methods
	/// <summary>
	/// The counter is checked before any scan. For example, with 3 slots and one already held,
	/// _freeSlots goes from 2 to 1 and listeners get (2, 1). Returns false when the counter is zero
	/// or no unheld slot is found.
	/// </summary>
	public bool GetSlot(out FactoryProductSlot outSlot) {
		outSlot	= null;
		if (_freeSlots <= 0)
			return false;
		// A held slot waits for its running recipe's product, so it is not handed out again.
		foreach (FactoryProductSlot fps in slots) {
			if (!fps.hold) {
				outSlot				= fps;
				fps.hold			= true;
				_freeSlots--;
				_FireFreeSlotsAppearEvent(_freeSlots + 1);
				return true;
			}
		}
		return false;
	}
	public bool ReleaseSlot(FactoryProductSlot slot) {
		// Only a held slot with a recipe counts as taken; any other slot returns false and leaves
		// the counter unchanged.
		if (slot.free)
			return false;
		_freeSlots++;
		slot.hold				= false;
		// hold is cleared first so that free is true. Init then clears the recipe and product and
		// hides the view.
		slot.Init(null, null);
		// Listeners get the old and new counts, for example (1, 2).
		_FireFreeSlotsAppearEvent(_freeSlots - 1);
		return true;
	}
	#endregion

	#region ~events methods
	private void _FireFreeSlotsAppearEvent(int oldValue) {
		if (_onFreeSlotsAppear != null) {
			_onFreeSlotsAppear(oldValue, freeSlots);
		}
	}
	#endregion

	#region ~MonoBehaviour
	private void Start() {
		// Until Start runs, _freeSlots is 0 and GetSlot returns false.
		_freeSlots				= slots.Length;
	}
	#endregion
}

[Serializable]
public class RecipeFactorySlot {
    public delegate void UpdateDataHandler(SlotDataTypes dataType, RecipeFactorySlot slot);
	#region ~serialized variables
	//~private
	[HideInInspector]
    [SerializeField]
	private int _capacity;
    [SerializeField]
    [HideInInspector]
    private int _count;
    [SerializeField]
    [HideInInspector]
	private FruitTypes _fruit	= FruitTypes.None;
    [SerializeField]
    [HideInInspector]
	private ProductTypes _product	= ProductTypes.SimpleFruit;
	#endregion

	#region ~events
	private event UpdateDataHandler _onUpdateData;
	public UpdateDataHandler onUpdateData {
		get { return _onUpdateData; }
		set { _onUpdateData = value; }
	}
	#endregion

	#region ~exported parameters variables
	/// <summary>
	/// Each setter fires onUpdateData with its matching SlotDataTypes, even when the value does not
	/// change.
	/// </summary>
	public int capacity {
		get { return _capacity; }
		set {
			_capacity			= value;
			_FireUpdateData(SlotDataTypes.Capacity);
		}
	}
	public FruitTypes fruit {
		get { return _fruit; }
		set {
			_fruit				= value;
			_FireUpdateData(SlotDataTypes.Fruit);
		}
	}
	public ProductTypes product {
		get { return _product; }
		set {
			_product			= value;
			_FireUpdateData(SlotDataTypes.Product);
		}
	}
	public int count {
		get { return _count; }
		set {
			_count				= value;
			_FireUpdateData(SlotDataTypes.Count);
		}
	}
	#endregion

	#region ~good-to-set variables
	private RecipeFactorySlotView _view;
	public RecipeFactorySlotView view {
		get { return _view; }
		set { _view = value; }
	}
	private RecipeFactory _factory;
	public RecipeFactory factory {
		get { return _factory; }
		set { _factory = value; }
	}
	#endregion

	public RecipeFactorySlot() {
	}
	/// <summary>
	/// Copies only the four data fields. Listeners, view and factory are not carried over.
	/// </summary>
	public RecipeFactorySlot(RecipeFactorySlot slot) {
		_capacity				= slot.capacity;
		_count					= slot.count;
		_fruit					= slot.fruit;
		_product				= slot.product;
	}

	//~methods
	public void Reset() {
		// Fires a Fruit event and then a Count event; capacity and product are kept.
		fruit					= FruitTypes.None;
		count					= 0;
	}
	public bool IsAllowedFruit(FruitTypes putFruit) {
		// A slot set to Any accepts every fruit.
		if (_fruit == FruitTypes.Any || _fruit == putFruit)
			return true;
		return false;
	}
	public bool IsFull() {
		// Uses >= so a count above capacity also counts as full.
		return _count >= capacity;
	}
    public int PutFruits(FruitTypes putFruit) {
		return PutFruits(putFruit, 1);
	}
    public int PutFruits(FruitTypes putFruit, int putFruitCount) {
		// With capacity 5 and count 3, putting 4 gives tmp 7 and remaining 2: count becomes 5 and
		// 2 is returned. Putting 1 instead gives count 4 and returns 0. The fruit is set without
		// calling IsAllowedFruit.
		int tmp					= _count + putFruitCount;
		int remainingFruitCount	= tmp - capacity;
		fruit					= putFruit;
		if (remainingFruitCount <= 0)
		{
			count				= tmp;
			return 0;
		}
		// On overflow the count is set to capacity, which fires the Count event after the Fruit
		// event.
		count					= capacity;
		return remainingFruitCount;
	}

	//~ event firring methods
	private void _FireUpdateData(SlotDataTypes dataType) {
		if (_onUpdateData != null) {
            _onUpdateData(dataType, this);
		}
	}
}

/// <summary>
/// One ingredient of a recipe: the amount needed from the factory slot at slotIndex, with
/// _amountCounter holding how much of it is present.
/// </summary>
[System.Serializable]
public class RecipeComponent {
    //~public inspector variables
    public int slotIndex;
    public int amount;

    //~private variables
    [HideInInspector]
    [SerializeField]
    private int _amountCounter;
    private IRecipeComponentView _view;
    private RecipeFactorySlot _factorySlot;

    //~ constructors
    public RecipeComponent() {

    }

    /// <summary>
    /// Copies the data but not the slot binding or the view, so Init must be called on the copy.
    /// </summary>
    public RecipeComponent(RecipeComponent component) {
        slotIndex = component.slotIndex;
        amount = component.amount;
        _amountCounter = component._amountCounter;
    }

    //~get & set
    public RecipeFactorySlot factorySlot { get { return _factorySlot; } }
    public int amountCounter { get { return _amountCounter; } }
    public IRecipeComponentView view { get { return _view; } set { _view = value; } }
    //~methods
    public void Init(RecipeFactorySlot slot) {
        _factorySlot = slot;
        // Counts are tracked only after Init; each call adds another subscription.
        slot.onUpdateData += OnUpdateData;
    }

    //~ handlers
    private void OnUpdateData(SlotDataTypes dataType, RecipeFactorySlot factorySlot) {
        if (dataType != SlotDataTypes.Count)
            return;
        // The counter is capped at amount: with amount 3, a slot count of 5 gives 3 and a count of
        // 2 gives 2.
        if (factorySlot.count <= amount) {
            _amountCounter = factorySlot.count;
        } else
            _amountCounter = amount;
        if (_view != null)
            _view.UpdateStatistic(_amountCounter, amount);
    }
}
