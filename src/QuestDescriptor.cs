/*
 * Scene component for one quest. Nearly every property forwards directly to the serialized
 * QuestDescriptorData, and fruitType and toolType go through its lot. Child quests are linked both
 * as component references and as uid numbers held in the data. CheckConstraints holds the only
 * logic: it checks that a buy quest's price is payable right now, and for compose quests it
 * recurses through the children.
 */
using UnityEngine;
using System;
using Service;
using System.Collections.Generic;

[Serializable]
[AddComponentMenu("Quests/QuestDescriptor")]
public class QuestDescriptor : BaseBehaviour
{
    /// <summary>
    /// Holds all quest content, so writes through the pass-through properties below change the
    /// serialized data directly.
    /// </summary>
    [HideInInspector]
    [SerializeField]
    private QuestDescriptorData _data;
    [HideInInspector]
    [SerializeField]
    private QuestDescriptor[] _childQuests;
    [HideInInspector]
    [SerializeField]
    public AdditionalTutorialIf additionalIf;

    /// <summary>
    /// Starts at -1 until runtime code assigns it; Unity does not serialize this private field.
    /// </summary>
    private int _index = -1;
    public int index
    {
        get
        {
            return _index;
        }
        set
        {
            _index = value;
        }
    }
    public bool check
    {
        get;
        set;
    }

    public string titleIconSpriteName
    {
        get
        {
            return data.titleIconSpriteName;
        }
        set
        {
            data.titleIconSpriteName = value;
        }
    }

    public string title
    {
        get
        {
            return data.title;
        }
        set
        {
            data.title = value;
        }
    }

    public string description
    {
        get
        {
            return data.description;
        }
        set
        {
            data.description = value;
        }
    }

    public string shortTitle
    {
        get
        {
            return data.shortTitle;
        }
        set
        {
            data.shortTitle = value;
        }
    }

    public string shortDescription
    {
        get
        {
            return data.shortDescription;
        }
        set
        {
            data.shortDescription = value;
        }
    }

    /// <summary>
    /// Serialized component references to child descriptors, which CheckConstraints walks for
    /// compose quests.
    /// </summary>
    public QuestDescriptor[] childQuests
    {
        get
        {
            return _childQuests;
        }
        set
        {
            _childQuests = value;
        }
    }

    /// <summary>
    /// Child uids live in the data alongside the childQuests references, and nothing here keeps the
    /// two in step.
    /// </summary>
    public int[] childQuestUids
    {
        get
        {
            return data.childQuestUids;
        }
        set
        {
            data.childQuestUids = value;
        }
    }

    public string iconSpriteName
    {
        get
        {
            return _data.iconSpriteName;
        }
        set
        {
            _data.iconSpriteName = value;
        }
    }

    public int timesToComplete
    {
        get
        {
            return _data.timesToComplete;
        }
        set
        {
            _data.timesToComplete = value;
        }
    }

    public bool hasInboxState
    {
        get
        {
            return _data.hasInboxState;
        }
        set
        {
            _data.hasInboxState = value;
        }
    }

    public float inboxDueTime
    {
        get
        {
            return _data.inboxDueTime;
        }
        set
        {
            _data.inboxDueTime = value;
        }
    }

    public bool givePrize
    {
        get
        {
            return _data.givePrize;
        }
        set
        {
            _data.givePrize = value;
        }
    }

    public List<Prize> prizes
    {
        get
        {
            return _data.prizes;
        }
        set
        {
            _data.prizes = value;
        }
    }

    public bool limitedTime
    {
        get
        {
            return _data.limitedTime;
        }
        set
        {
            _data.limitedTime = value;
        }
    }

    public float dueTime
    {
        get
        {
            return _data.dueTime;
        }
        set
        {
            _data.dueTime = value;
        }
    }

    public QuestTypes questType
    {
        get
        {
            return _data.questType;
        }
        set
        {
            _data.questType = value;
        }
    }

    public QuestRendererTypes[] controlledQuestRenderers
    {
        get
        {
            return _data.controlledQuestRenderers;
        }
        set
        {
            _data.controlledQuestRenderers = value;
        }
    }

    /// <summary>
    /// Reads and writes go through _data.lot, so the lot must exist before fruitType or toolType is
    /// used.
    /// </summary>
    public FruitTypes fruitType
    {
        get
        {
            return _data.lot.fruitType;
        }
        set
        {
            _data.lot.fruitType = value;
        }
    }

    public bool strictSequence
    {
        get
        {
            return _data.strictSequence;
        }
        set
        {
            _data.strictSequence = value;
        }
    }

    public ProductTypes productType
    {
        get
        {
            return _data.productType;
        }
        set
        {
            _data.productType = value;
        }
    }

    public ToolTypes toolType
    {
        get
        {
            return _data.lot.toolType;
        }
        set
        {
            _data.lot.toolType = value;
        }
    }

    public ProductComponent[] productComponents
    {
        get
        {
            return _data.productComponents;
        }
        set
        {
            _data.productComponents = value;
        }
    }

    public CurrencyTypes currencyType
    {
        get
        {
            return _data.currencyType;
        }
        set
        {
            _data.currencyType = value;
        }
    }

    public float amount
    {
        get
        {
            return _data.amount;
        }
        set
        {
            _data.amount = value;
        }
    }

    public AvailableAction action
    {
        get
        {
            return _data.action;
        }
        set
        {
            _data.action = value;
        }
    }

    public Lot lot
    {
        get
        {
            return _data.lot;
        }
        set
        {
            _data.lot = value;
        }
    }

    public FruitTypes[] anyOfList
    {
        get
        {
            return _data.anyOfList;
        }
        set
        {
            _data.anyOfList = value;
        }
    }

    /// <summary>
    /// Runtime-only reference without SerializeField, so it is not saved with the component.
    /// </summary>
    private ActionController _targetActionController;
    public ActionController targetActionController
    {
        get
        {
            return _targetActionController;
        }
        set
        {
            _targetActionController = value;
        }
    }

    public TutorialTypes tutorialType
    {
        get
        {
            return _data.tutorialType;
        }
        set
        {
            _data.tutorialType = value;
        }
    }

    /// <summary>
    /// Read-only access to the data object, though callers can still change its fields, as
    /// CheckConstraints does with pbdIndex.
    /// </summary>
    public QuestDescriptorData data
    {
        get
        {
            return _data;
        }
    }

    public void Init(int descriptorIndex)
    {

    }

    /// <summary>
    /// Only Buy and Compose quests can fail; every other quest type passes.
    /// </summary>
    public bool CheckConstraints()
    {
        if (data.questType == QuestTypes.Buy)
        {
            // Once found, the buy descriptor index is stored in the data through the out
            // parameter, so later calls skip the search; while it stays -1 the search runs again.
            if (data.pbdIndex == -1)
                ShopService.instance.priceManager.FindBuyDescriptor(data.lot, out data.pbdIndex);
            // When no buy descriptor is found, the price check is skipped and the quest passes.
            if (data.pbdIndex != -1)
            {
                ProductBuyDescriptor pbd = ShopService.instance.priceManager.productsToBuy[data.pbdIndex];
                if (!ShopService.instance.shopManager.CheckPrice(pbd, false))
                    return false;
            }
        }
        else if (data.questType == QuestTypes.Compose)
        {
            // A compose quest without children passes. Otherwise every child must pass,
            // recursively, and the first child that fails ends the walk.
            if (childQuests == null)
                return true;
            foreach (var cq in childQuests)
            {
                if (!cq.CheckConstraints())
                    return false;
            }
        }
        return true;
    }
}
