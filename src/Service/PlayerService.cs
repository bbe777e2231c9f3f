/*
 * Tracks the player's state as a singleton: the available actions, the tools held in two hands and
 * related scene references. Actions start from two defaults, Repair and Buy, and can be added,
 * removed and looked up by equality or uid. A counter follows how many InstallTool actions are
 * present. Taking a tool first returns whatever occupies that tool's hand and then moves the new
 * tool in. Each return asks the tool itself to leave the hand before the slot is cleared.
 * ToolDescriptor turns a tool into one flag per known tool type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Service
{
    /// <summary>
    /// Flat summary of one hand slot. isNull marks an empty slot; otherwise GetToolDescriptor sets
    /// at most one type flag.
    /// </summary>
    public class ToolDescriptor
    {
        public ITool tool;
        public bool isNull;
        public bool isCan;
        public bool isBasket;
        public bool isHoe;
        public bool isSeed;
        public bool isSoil;
    }

    public sealed class PlayerService
    {

        #region Singleton

        public static PlayerService instance
        {
            get
            {
                return Nested.__instance;
            }
        }

        private sealed class Nested
        {
            static Nested()
            {
            }

            internal static readonly PlayerService __instance = new PlayerService();
        }
        #endregion

        /// <summary>
        /// Actions the player can perform right now; ResetActions rebuilds this list from the
        /// defaults.
        /// </summary>
        public List<AbstractAction> availableActions = new List<AbstractAction>();
        public List<AbstractAction> defaultAvailableActions = new List<AbstractAction>();

        public List<ActionController> animalStocks = new List<ActionController>();
        public bool canSellRabbit;

        private Player _player;
        /// <summary>
        /// Two slots indexed by the integer value of the Hands enum; null means the hand is empty.
        /// </summary>
        public Tool[] playerHands = new Tool[2];

        /// <summary>
        /// Number of InstallTool actions in availableActions, kept in step by the _Unsafe add and
        /// remove methods.
        /// </summary>
        public int installToolActionCounter = 0;

        public GameObject playerGameObject;
        public TaskController taskController;
        public AnimationSwitcher animationSwitcher;

        /// <summary>
        /// Builds the Repair and Buy defaults, each with a null first argument, and copies them
        /// into availableActions. ResetActions later copies these same instances back.
        /// </summary>
        private PlayerService()
        {
            defaultAvailableActions.Add(new ToolAction
                (
                    null,
                    new AvailableAction
                    (
                        ActionTypes.Repair,
                        ToolTypes.None,
                        ToolTypes.None
                    )
                )
            );

            defaultAvailableActions.Add(new BuyAction
                (
                    null,
                    new AvailableAction
                    (
                        ActionTypes.Buy,
                        ToolTypes.Any,
                        ToolTypes.None
                    )
                )
            );
            AddActions();
        }

        private void AddActions()
        {
            availableActions.AddRange(defaultAvailableActions);
        }

        public Player Player
        {
            get
            {
                return _player;
            }
            set
            {
                _player = value;
            }
        }

        public void ResetActions()
        {
            availableActions.Clear();
            AddActions();
        }

        /// <summary>
        /// Returns null, not an empty array, for null or empty input. Otherwise it gives one
        /// descriptor per slot, in the same order, with empty slots as isNull descriptors. For
        /// example, hands holding a can and nothing give [isCan, isNull].
        /// </summary>
        public ToolDescriptor[] GetToolDescriptors(Tool[] tools)
        {
            if (tools == null || tools.Length == 0)
            {
                return null;
            }
            ToolDescriptor[] res = new ToolDescriptor[tools.Length]; 
             for (int i = 0, len = tools.Length; i < len; i++)
            {
                res[i] = GetToolDescriptor(tools[i]);
            }
            return res;
        }

        public ToolDescriptor GetToolDescriptor(Tool tool)
        {
            ToolDescriptor descriptor = new ToolDescriptor();
            descriptor.tool = tool;
            descriptor.isNull = tool == null;
            if (tool == null)
            {
                return descriptor;
            }

            // Types other than Can, Basket, Hoe, Seed and Soil leave every type flag false.
            switch (tool.toolType)
            {
                case ToolTypes.Can:
                    {
                        descriptor.isCan = true;
                        break;
                    }

                case ToolTypes.Basket:
                    {
                        descriptor.isBasket = true;
                        break;
                    }

                case ToolTypes.Hoe:
                    {
                        descriptor.isHoe = true;
                        break;
                    }

                case ToolTypes.Seed:
                    {
                        descriptor.isSeed = true;
                        break;
                    }

                case ToolTypes.Soil:
                    {
                        descriptor.isSoil = true;
                        break;
                    }
            }

            return descriptor;
        }

        /// <summary>
        /// Appends without a duplicate check, so adding the same InstallTool action twice counts it
        /// twice.
        /// </summary>
        public void AddAvailableAction_Unsafe(AbstractAction action)
        {
            availableActions.Add(action);
            if (action.actionType == ActionTypes.InstallTool)
            {
                installToolActionCounter++;
            }
        }

        /// <summary>
        /// The action must still be readable at index, so the counter is adjusted before removal.
        /// An invalid index throws from the list indexer.
        /// </summary>
        public void RemoveAvailableAction_Unsafe(int index)
        {
            if (availableActions[index].actionType == ActionTypes.InstallTool)
            {
                installToolActionCounter--;
            }

            availableActions.RemoveAt(index);
        }

        /// <summary>
        /// Searches from the end with Equals, so the latest matching entry wins. index gives its
        /// position, or -1 with a null result when nothing matches. That index can go straight to
        /// RemoveAvailableAction_Unsafe.
        /// </summary>
        public AbstractAction GetLastAction(AbstractAction action, out int index)
        {
            index = availableActions.Count - 1;
            while (index >= 0)
            {
                if (availableActions[index].Equals(action))
                {
                    return availableActions[index];
                }
                index--;
            }
            return null;
        }

        /// <summary>
        /// Same backward search, but it matches on availableAction.uid, so a different action
        /// object with the same uid is also found.
        /// </summary>
        public AbstractAction GetActionByUid(AbstractAction action, out int index)
        {
            index = availableActions.Count - 1;
            while (index >= 0)
            {
                if (availableActions[index].availableAction.uid == action.availableAction.uid)
                {
                    return availableActions[index];
                }
                index--;
            }
            return null;
        }

        /// <summary>
        /// tool.hand picks the slot; for example, a hand value of 1 selects playerHands[1].
        /// Whatever sits there is returned first, and an empty hand counts as returned. If that
        /// fails, or the tool refuses ToPlayerHand, the method returns false without filling the
        /// slot.
        /// </summary>
        public bool TakeTool(Tool tool, bool notApplyAction, bool isAutoTool)
        {
            int handIndex = Convert.ToInt32(tool.hand);

            if (ReturnTool(handIndex, false, isAutoTool, false, Vector3.zero))
            {
                if (tool.ToPlayerHand(notApplyAction))
                {
                    FillHand_Unsafe(tool, handIndex);
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// A null tool counts as already returned. A tool that is not the one recorded in its own
        /// hand slot is left alone, and the call returns false.
        /// </summary>
        public bool ReturnTool(Tool tool, bool notApplyAction, bool isAutoTool, bool usePosition, Vector3 position)
        {
            if (tool == null)
            {
                return true;
            }

            int handIndex = Convert.ToInt32(tool.hand);
            if (playerHands[handIndex] == tool)
            {
                return ReturnTool(handIndex, notApplyAction, isAutoTool, usePosition, position);
            }
            return false;
        }

        public bool ReturnTool(Hands hand, bool notApplyAction, bool isAutoTool, bool usePosition, Vector3 position)
        {
            return ReturnTool(Convert.ToInt32(hand), notApplyAction, isAutoTool, usePosition, position);
        }

        public bool ReturnTool(int handIndex, bool notApplyAction, bool isAutoTool, bool usePosition, Vector3 position)
        {
            // An index outside the two slots fails, while an empty hand in range counts as
            // success.
            if (handIndex < 0 || handIndex >= playerHands.Length)
            {
                return false;
            }
            var handTool = playerHands[handIndex];
            if (handTool != null)
            {
                bool ignoreUsed = handTool.toolType == ToolTypes.Seed || handTool.toolType == ToolTypes.Soil;
                // Seed and Soil tools are returned with ignoreUsed true. The slot is freed only
                // after the tool accepts the return; on refusal it stays recorded in the hand.
                if (!handTool.Return(notApplyAction, isAutoTool, ignoreUsed, position))
                {
                    return false;
                }

                FreeHand_Unsafe(handIndex);

                return true;
            }
            return true;
        }

        public bool ReturnWithCheckTutorial(Tool tool, bool notApplyAction, bool isAutoTool, bool usePosition, Vector3 position)
        {
            if (tool == null)
            {
                return true;
            }

            int handIndex = Convert.ToInt32(tool.hand);
            if (playerHands[handIndex] == tool)
            {
                return ReturnWithCheckTutorial(handIndex, notApplyAction, isAutoTool, usePosition, position);
            }
            return false;
        }

        public bool ReturnWithCheckTutorial(Hands hand, bool notApplyAction, bool isAutoTool, bool usePosition, Vector3 position)
        {
            return ReturnWithCheckTutorial(Convert.ToInt32(hand), notApplyAction, isAutoTool, usePosition, position);
        }

        /// <summary>
        /// Works like ReturnTool, but refuses while the tutorial renderer shows its arrow. Because
        /// of the short-circuit, Tool.Return is then never called.
        /// </summary>
        public bool ReturnWithCheckTutorial(int handIndex, bool notApplyAction, bool isAutoTool, bool usePosition, Vector3 position)
        {
            if (handIndex < 0 || handIndex >= playerHands.Length)
            {
                return false;
            }
            var handTool = playerHands[handIndex];
            if (handTool != null)
            {
                bool ignoreUsed = handTool.toolType == ToolTypes.Seed || handTool.toolType == ToolTypes.Soil;
                var tutorial = QuestsService.instance.tutorialQuestRenderer;
                if ((tutorial != null && tutorial.isArrowShown) || !handTool.Return(notApplyAction, isAutoTool, ignoreUsed, position))
                {
                    return false;
                }

                FreeHand_Unsafe(handIndex);
                // After the hand is freed, the shared animation switcher's current value is
                // cleared when shared data and switcher exist; taskController itself must be set.
                if (taskController.sharedData != null &&
                    taskController.sharedData.animationSwitcher != null)
                {
                    taskController.sharedData.animationSwitcher.current = null;
                }

                return true;
            }
            return true;
        }

        /// <summary>
        /// Matches each held tool's boxObject by reference; returns -1 when no hand holds it.
        /// </summary>
        public int FindHandIndexByBoxObject(GameObject boxObject)
        {
            for (int i = 0; i < playerHands.Length; i++)
            {
                if (playerHands[i] != null && playerHands[i].boxObject == boxObject)
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Compares exact runtime types, so a subclass of T is not found; the first match in slot
        /// order wins.
        /// </summary>
        public T FindToolByType<T>() where T : Tool
        {
            foreach (Tool tool in playerHands)
            {
                if (tool != null && tool.GetType().Equals(typeof(T)))
                {
                    return (T)tool;
                }
            }
            return null;
        }

        /// <summary>
        /// Writes the slot directly, with no bounds check and without involving the tool. TakeTool
        /// and the return methods call these only after the tool has accepted the move.
        /// </summary>
        public void FillHand_Unsafe(Tool tool, int handIndex)
        {
            playerHands[handIndex] = tool;
        }

        public void FreeHand_Unsafe(int handIndex)
        {
            playerHands[handIndex] = null;
        }
    }
}
