/*
 * Runs a fruit-processing building whose FactoryModel holds its boxes, its required, allowed and
 * disallowed fruit lists, its output count and its price scale. Callers ask IsAllowedFruit first,
 * and PutFruits then hands the load to the first box that can take it. ResetBoxes clears the
 * required state and every box. InitViews keeps one slider view per box inside a UITable. Upgrade
 * values come from the FactoryUpgradeController, the output box link goes through the scene
 * memento, and the finished-stateflow hook is left for subclasses.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Factory : StateController
{
    public FactoryModel model;
    public UITable tbSliders;
    /// <summary>
    /// Memento key for the output box link; save and load must use the same key.
    /// </summary>
    private const string PRODUCTS_BOX = "_productsBox";
    private const string SLIDER_FILL_PREFAB = "slider.fill.prefab";

    public BoxActionController outputProductsBox;

    #region Views

    private List<SliderFillViewController> _views = new List<SliderFillViewController>();

    /// <summary>
    /// Rebinds existing views to boxes by index, then loads a new slider for each box beyond them.
    /// With 2 views and 3 boxes, only a third slider is added. When there are already more views
    /// than boxes, nothing changes.
    /// </summary>
    public void InitViews()
    {

        if (_views.Count <= model.factoryBoxes.Count)
        {
            for (int i = 0; i < _views.Count; i++)
            {
                _views[i].factoryBox = model.factoryBoxes[i];
            }
            for (int i = _views.Count; i < model.factoryBoxes.Count; i++)
            {
                var sliderPrefab = (Service.ResourcesService.instance.resourceManager.LoadFromResources(SLIDER_FILL_PREFAB) as GameObject);
                SliderFillViewController slider = sliderPrefab.GetComponent<SliderFillViewController>();
                slider.transform.parent = tbSliders.transform;
                slider.transform.localPosition = Vector3.zero;
                slider.transform.localScale = Vector3.one;
                // DestroyImmediate removes the slider's own UIPanel at once, before the table lays
                // the slider out.
                UnityEngine.Object.DestroyImmediate(slider.gameObject.GetComponent<UIPanel>());
                _views.Add(slider);
                slider.factoryBox = model.factoryBoxes[i];
                // One column per box keeps all sliders in a single row, and repositionNow asks the
                // table to lay them out again.
                tbSliders.columns = model.factoryBoxes.Count;
                tbSliders.repositionNow = true;
			}
		}
    }

    #endregion

    #region service calls

    public void ResetBoxes()
    {
        model.ResetRequired();
        foreach (FactoryBox box in model.factoryBoxes)
        {
            box.Reset();
        }
    }

    #endregion

    #region runtime calls

    /// <summary>
    /// Checks run in order. A disallowed fruit, or Any in the disallowed list, rejects at once.
    /// With a non-empty required list, a required fruit is accepted outright. Any other fruit needs
    /// a box that is not full and is empty or already holds that fruit, and must then still pass
    /// the allowed list. With an empty required list, only the allowed list decides, and Any there
    /// accepts every fruit.
    /// </summary>
    public bool IsAllowedFruit(Service.FruitTypes fruit)
    {
        if (model.disallowedFruits.Contains(fruit))
        {
            return false;
        }
        if (model.disallowedFruits.Contains(Service.FruitTypes.Any))
        {
            return false;
        }

        bool isRequired = model.required.Contains(fruit);
        // Example: required {Apple} and fruit Pear, with one full Apple box and one empty box. The
        // empty box passes this test, so Pear goes on to the allowed-list check.
        if (model.required.Count > 0 && !isRequired)
        {
            //find box with current fruit type or empty box
            bool isCanItsFruit = false;
            foreach (FactoryBox box in model.factoryBoxes)
            {
                if (box.fruit == Service.FruitTypes.None || box.fruit == fruit)
                {
                    if (!box.IsFull())
                    {
                        isCanItsFruit = true;
                        break;
                    }
                }
            }
            if (!isCanItsFruit)
            {
                return false;
            }
        }
        else if (model.required.Count > 0 && isRequired)
        {
            return true;
        }

        if (model.allowedFruits.Contains(fruit))
        {
            return true;
        }
        if (model.allowedFruits.Contains(Service.FruitTypes.Any))
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Gives the whole load to the first box that is not full and accepts the fruit, then stops, so
    /// a second eligible box is never tried. The result is whatever that box's PutFruits returns,
    /// or the original count when no box takes the fruit.
    /// </summary>
    public int PutFruits(Service.FruitTypes putFruit, int putFruitCount)
    {
        int fruitCount = putFruitCount;
        foreach (FactoryBox box in model.factoryBoxes)
        {
            if (box.IsFull())
            {
                continue;
            }

            if (!box.IsAllowedFruit(putFruit))
            {
                continue;
            }

            // Putting the fruit counts as meeting its requirement, so it leaves the required list
            // before the box is filled.
            model.required.Remove(putFruit);
            
            fruitCount = box.PutFruits(putFruit, putFruitCount);

            break;
        }

        return fruitCount;
    }

    #endregion

    #region Upgrades

    private FactoryUpgradeController _upgradeController;

    /// <summary>
    /// Ignores calls from any controller but this object's own, then copies only the values whose
    /// upgrade flag is set.
    /// </summary>
    protected void UpgradeHandler(UpgradeController uc)
    {
        if (uc != _upgradeController)
        {
            Debug.LogWarning("FactoryUpgradedTimeState: uc != upgradeController");
            return;
        }

        UpgradeDescriptor upgradeDescriptor = _upgradeController.upgradeDescriptor;
        if (upgradeDescriptor.upgradeCountOfProducedProducts)
        {
            model.outputProductsCount = upgradeDescriptor.newOutputProductsCount;
        }
        if (upgradeDescriptor.upgradePriceScale)
        {
            model.priceScale = upgradeDescriptor.newPriceScale;
        }
    }

    #endregion

    /// <summary>
    /// The output box is saved as a link to its savable uid and resolved back to a
    /// BoxActionController on load.
    /// </summary>
    protected override void _OnLoadScene(Service.MementoComponent mementoComponent)
    {
        base._OnLoadScene(mementoComponent);
        outputProductsBox = mementoComponent.GetLinkFieldValue<BoxActionController>(PRODUCTS_BOX);
    }

    protected override void _OnSaveScene(Service.MementoComponent mementoComponent)
    {
        base._OnSaveScene(mementoComponent);
        mementoComponent.AddLink(PRODUCTS_BOX, outputProductsBox._savable.uid);
    }

    /// <summary>
    /// Left empty here; FishFarm overrides it to create the product.
    /// </summary>
    protected override void StateflowFinishedHandler(AbstractState state)
    {
    }

    protected override void _Awake()
    {
        base._Awake();
        _upgradeController = GetComponent<FactoryUpgradeController>();
    }

    protected override void _Start()
    {
        base._Start();

        if (_upgradeController != null)
        {
            _upgradeController.onUpgrade += UpgradeHandler;
            // Applied once right away, so an already upgraded factory takes its values before any
            // further upgrade event.
            UpgradeHandler(_upgradeController);
        }
    }

    protected override void _OnDestroy()
    {
        base._OnDestroy();

        if (_upgradeController != null)
        {
            _upgradeController.onUpgrade -= UpgradeHandler;
        }
    }
}
