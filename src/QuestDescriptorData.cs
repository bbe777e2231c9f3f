/*
 * Serializable quest content: type, action, products, prizes, timings, and tutorial and UI flags.
 * InitRandom turns a random simple-fruit quest into a concrete one: it picks a fruit from the
 * shop's random lots, derives the repeat count from a money target and rescales a money prize.
 * SoftEquals decides whether another quest's data matches this one, using rules chosen per quest
 * type and deeper product checks for put-fruit actions.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Service;

[Serializable]
public class QuestDescriptorData
{
    public bool isBaseQuest = false;
    public float[] starRelativeTimes;

    public bool keyChildQuest = false;

    public string iconSpriteName;
    public bool hasInboxState = false;
    public float inboxDueTime = 0.0f;
    public bool givePrize;
    public List<Prize> prizes;
    public bool limitedTime;
    public float dueTime;
    public bool successedOnTimeOut;
    public QuestTypes questType;
    public QuestRendererTypes[] controlledQuestRenderers;
    public bool useStatistic;
    public bool useBuyStatistic;
    public bool useQuestActionStatistic;
    public bool useCommonActionStatistic;
    public Lot lotStatistic;
    public bool checkHands;
    public bool checkConstraints;
    public int filledAmount;
    public bool checkTutorialAction;
    public Lot lot;
    public FruitTypes[] anyOfList;
    public bool strictSequence;
    public CurrencyTypes currencyType;
    public float amount;
    public ProductTypes productType;
    public AvailableAction action;
    public int[] childQuestUids;
    public ProductComponent[] productComponents;
    public float salePrice;
    public TutorialTypes tutorialType;
    public bool commonLevelQuest;
    public bool showOKforCommon;
    public bool strictChildQuestFlow = false;
    public bool uiOpen;
    public bool lockShop;
    public bool closeShop;
    public bool closeDiary;
    public bool closeShopAfterComplete;
    public bool needMultiaction = false;
    public bool needMultiarrow = false;
    public PersonCustomerTypes personCustomer = PersonCustomerTypes.Auntie;
    public TutorialArrowTargetTypes targetType;
    public GameEventThrow gameEventThrow;
    public GameEventTypes gameEventType;
    public bool specifyActionTarget;
    public bool showTargets = false;
    public bool showShopButton = false;
    public bool hideShopButton = false;

    public string titleIconSpriteName = "pot.cherry";
    public string title = "title";
    public string description = "description";
    public string customerSay = string.Empty;
    public bool giveStars;
    public string shortTitle = "shortTitle";
    public string shortDescription = "shortDescription";
    public int timesToComplete = 1;
    public int starsCount;
    public bool starsLimitedTime;
    public float starsDueTime;
    public int randomQuestTargetMoney;
    public ProductComponent[] randomQuestProductComponents;
    public bool checkBalance = true;
    public bool randomQuest;
    /// <summary>
    /// Index of the matching buy descriptor in the price manager; it stays -1 until
    /// QuestDescriptor.CheckConstraints finds and stores it.
    /// </summary>
    public int pbdIndex = -1;
    public UITypes uiType = UITypes.Any;
    public AchievementTypes achievementType;
    public int achievementCounter;
    public bool needArrow = true;
    public string animationPrefabName = string.Empty;
    public bool lockedAction = true;
    public bool multiactionStarted = true;
    public int targetID = -1;
    public bool showNPC = true;

    public Vector3 targetPlaceSize = new Vector3(40, 40, 0);
    public string targetTagName = string.Empty;
    public ShelfTypes shopShelf = ShelfTypes.Stock;
    public FruitTypes targetFruitType = FruitTypes.Any;

    public FruitTypes randomQuestFruitType = FruitTypes.None;

    /// <summary>
    /// Acts only on random SimpleFruit quests whose action is PutFruit or Sell. It uses
    /// productComponents[0] as the template, so that array needs an entry, and it reads prizes[0]
    /// once a lot is accepted.
    /// </summary>
    public void InitRandom()
    {
        if (productType == ProductTypes.SimpleFruit && randomQuest)
        {
            switch (action.actionType)
            {
                case ActionTypes.PutFruit:
                case ActionTypes.Sell:
                    var prCom = new List<ProductComponent>(productComponents.Length);
                    // The template is copied, so the chosen fruit is written to the copy and
                    // productComponents stays as configured.
                    var pc = new ProductComponent(productComponents[0]);
                    prCom.Add(pc);
                    List<Lot> rndLots = ShopService.instance.shopRandomLots.rndLots;
                    // On failure an error is logged and randomQuestProductComponents keeps its
                    // previous value.
                    bool ok = _InitRnd(rndLots, pc);
                    if (ok)
                        randomQuestProductComponents = prCom.ToArray();
                    else
                        Debug.LogError("[QuestDescriptorData.InitRandom] _InitRnd is false");
                    break;
            }
        }
    }

    /// <summary>
    /// Draws lots at random until one gives a repeat count from 1 to 10. Each rejected lot is
    /// removed from the given list so it is not drawn again, which changes that list in place; an
    /// exhausted list returns false.
    /// </summary>
    private bool _InitRnd(List<Lot> rndLots, ProductComponent c)
    {
        while (rndLots.Count > 0)
        {
            // Unity's integer Random.Range excludes the upper bound, so any index from 0 to Count
            // - 1 can be drawn.
            int rangeIndex = UnityEngine.Random.Range(0, rndLots.Count);
            Lot l = rndLots[rangeIndex];
            c.componentType = l.fruitType;
            c.count = 1;
            ProductSellDescriptor d = ShopService.instance.priceManager.FindSellDescriptor(ToolTypes.Basket, c.componentType);
            // The repeat count is the money target divided by the basket sell price, so a target
            // of 50 and a price of 8 give 6. A lot with no sell descriptor gets 0 and is rejected.
            if (d != null)
                timesToComplete = Convert.ToInt32(randomQuestTargetMoney / d.price);
            else
                timesToComplete = 0;
            if (timesToComplete > 0 && timesToComplete <= 10)
            {
                // Only a first prize paid in money is rescaled: 6 repeats at price 8 give round(6
                // * 8 * 1.2) = round(57.6) = 58.
                if (prizes[0].prizeType == PrizeTypes.Currency && prizes[0].prizeCurrencyType == CurrencyTypes.Money)
                {
                    prizes[0].amount = (float)Math.Round(timesToComplete * d.price * 1.2f);
                }
                return true;
            }
            else
                rndLots.RemoveAt(rangeIndex);
        }
        return false;
    }

    /// <summary>
    /// Quest type and tutorial type must match first; after that, each quest type compares only its
    /// own fields. ignoreAny is passed on to the product and fruit checks.
    /// </summary>
    public bool SoftEquals(QuestDescriptorData data, bool ignoreAny = false)
    {
        if (questType != data.questType)
            return false;

        if (tutorialType != data.tutorialType)
            return false;

        switch (questType)
        {
            case QuestTypes.Action:
                // Action quests need matching actions and target fruit. Further checks apply only
                // when this action is PutFruit and the other is Sell or PutFruit with a product
                // type other than Any; in every other case the match holds.
                if (!(action.SoftEquals(data.action) && targetFruitType == data.targetFruitType))
                    return false;
                if (action.actionType == ActionTypes.PutFruit) // Продай или Положи любой фрукт
                {
                    switch (data.action.actionType)
                    {
                        case ActionTypes.Sell:
                        case ActionTypes.PutFruit:
                            if (data.productType != ProductTypes.Any)
                            {
                                if (data.productType != productType)
                                    return false;
                                // With no product type, the other side's components are checked
                                // against this data object.
                                if (data.productType == ProductTypes.None)
                                {
                                    if (!BaseQuest.SCheckFruits(this, data.productComponents, ignoreAny))
                                        return false;
                                }
                                if (data.productType != ProductTypes.None)
                                {
                                    // Product types other than SimpleFruit compare the component
                                    // arrays of both sides.
                                    if (data.productType != ProductTypes.SimpleFruit)
                                    {
                                        if (!BaseQuest.SCheckComponents(this.productComponents, data.productComponents, ignoreAny))
                                            return false;
                                    }
                                    else // SimpleFruit
                                    {
                                        // For simple fruit, each side uses its random components
                                        // if it is a random quest, and only this side's first
                                        // component is compared.
                                        ProductComponent pc = randomQuest ? randomQuestProductComponents[0] : productComponents[0];
                                        ProductComponent[] pcs = data.randomQuest ? data.randomQuestProductComponents : data.productComponents;
                                        if (!BaseQuest.SCheckFruits(pc, pcs, ignoreAny))
                                            return false;
                                    }
                                }
                            }
                            break;

                    }
                }
                return true;

            case QuestTypes.Buy:
                {
                    return lot.SoftEquals(data.lot);
                }

            case QuestTypes.CompleteQuest:
                {
                    // Matches when at least one controlled renderer type is shared; no overlap
                    // falls through to false.
                    List<QuestRendererTypes> qr = new List<QuestRendererTypes>(controlledQuestRenderers);
                    foreach (var type in data.controlledQuestRenderers)
                    {
                        if (qr.Contains(type))
                            return true;
                    }
                    break;
                }

            // Compose quests never match here.
            case QuestTypes.Compose:
                break;

            case QuestTypes.Earn:
                {
                    if (currencyType == data.currencyType)
                        return true;
                    break;
                }

            case QuestTypes.GatherFruit:
                {
                    if (lot.SoftEquals(data.lot))
                        return true;
                    break;
                }

            case QuestTypes.Produce:
                {
                    if (productType == data.productType)
                        return true;
                    break;
                }

            case QuestTypes.Sell:
                {
                    if (lot.SoftEquals(data.lot))
                        return true;
                    break;
                }

            case QuestTypes.Upgrade:
                {
                    if (lot.SoftEquals(data.lot))
                        return true;
                    break;
                }

            case QuestTypes.UIOpen:
                {
                    // Different UI types fail unless either side is Any; after that, the open or
                    // closed state must agree.
                    if (uiType != data.uiType && uiType != UITypes.Any && data.uiType != UITypes.Any)
                        return false;
                    if (uiOpen == data.uiOpen)
                        return true;
                    break;
                }

            case QuestTypes.Diary:
            case QuestTypes.Shop:
                {
                    if (uiOpen == data.uiOpen)
                        return true;
                    break;
                }

            case QuestTypes.Trigger:
                {
                    if (gameEventType == data.gameEventType &&
                        gameEventThrow == data.gameEventThrow)
                        return true;
                    break;
                }

            case QuestTypes.ShopShelf:
                {
                    if (shopShelf == data.shopShelf
                     && uiOpen == data.uiOpen)
                        return true;
                    break;
                }

            // These types match on quest type and tutorial type alone.
            case QuestTypes.PlantsCounter:
                return true;

            case QuestTypes.DryingYellow:
                return true;

            case QuestTypes.NoneBreakNeighbor:
                return true;

            case QuestTypes.DnD:
                return true;

            case QuestTypes.Achievement:
                return achievementType == data.achievementType;

            default:
                break;
        }
        // Unlisted quest types, and listed cases whose check fails, end here as false.
        return false;
    }
}
