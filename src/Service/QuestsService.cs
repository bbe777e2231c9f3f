/*
 * Single shared hub for quest code: it keeps the quest renderers and the base quest customer that
 * other code assigns, creates a QuestManager on demand, and notifies a subscriber when a base
 * quest customer is set. Its static helpers translate quest, renderer and currency enums into
 * related values, and award crystals for a quest straight into the saved profile progress.
 */
using UnityEngine;
using System;  
using System.Collections.Generic;  

namespace Service
{
	public sealed class QuestsService
	{
	    // UID
	    private int _lastUid;
	    
		// Repositories	
		private Dictionary<QuestCustomerTypes, List<QuestCustomer>> _customers = new Dictionary<QuestCustomerTypes, List<QuestCustomer>>();        
        /// <summary>
        /// Keyed by an int; this class only creates it empty and exposes it, so filling it is left
        /// to callers of questCustomersRepository.
        /// </summary>
        private Dictionary<int, QuestCustomer> _questCustomersRepository = new Dictionary<int, QuestCustomer>();

		// Renderers
		private BaseQuestRenderer _baseQuestRenderer;
        private BasePanelQuestRenderer _baseQuestPanelRenderer;
        private NeighborQuestRenderer _neigborQuestRenderer;
        private AdditionalQuestRenderer _additionalQuestRenderer;
        private TriggerQuestRenderer _triggerQuestRenderer;
        private TutorialQuestRenderer _tutorialQuestRenderer;
        private AchievementQuestRenderer _achievementQuestRenderer;

		// Customers
        private QuestCustomer _baseQuestCustomer;

		// QuestManager
		private QuestManager _questManager;

		// Events
        public delegate void InitBaseQuestCustomerHandler();
        /// <summary>
        /// Exposed through a get/set property, so assigning onInitBaseQuestCustomer replaces every
        /// handler, while += on the property reads, combines and writes back.
        /// </summary>
        private event InitBaseQuestCustomerHandler _onInitBaseQuestCustomer;

		// Singleton access.
		private static class Nested
		{
			/// <summary>
			/// Runtime type initialization of Nested creates the single instance once, when the
			/// field is first needed.
			/// </summary>
			internal static readonly QuestsService   __instance = new QuestsService();
		}
		public static QuestsService instance {
			get { return Nested.__instance; }
		}		

		private QuestsService() {
		}

		/// <summary>
		/// Created on the first read; the same manager is returned after that.
		/// </summary>
		public QuestManager questManager {
			get {
				if (_questManager == null) {
					_questManager = new QuestManager();
				}
				return _questManager;
			}
		}

        public InitBaseQuestCustomerHandler onInitBaseQuestCustomer {
            get { return _onInitBaseQuestCustomer; }
            set { _onInitBaseQuestCustomer = value;}
        }
        
        public BaseQuestRenderer baseQuestRenderer {
            get { return _baseQuestRenderer; }
            set { _baseQuestRenderer = value; }
        }

        public BasePanelQuestRenderer baseQuestPanelRenderer {
            get { return _baseQuestPanelRenderer; }
            set { _baseQuestPanelRenderer = value; }
        }

        public NeighborQuestRenderer neigborQuestRenderer {
            get { return _neigborQuestRenderer; }
            set { _neigborQuestRenderer = value; }
        }

        public AdditionalQuestRenderer additionalQuestRenderer {
            get { return _additionalQuestRenderer; }
            set { _additionalQuestRenderer = value; }
        }
        
        public TriggerQuestRenderer triggerQuestRenderer {
            get { return _triggerQuestRenderer; }
            set { _triggerQuestRenderer = value; }
        }
    
        public TutorialQuestRenderer tutorialQuestRenderer {
            get { return _tutorialQuestRenderer; }
            set { _tutorialQuestRenderer = value; }
        }

        public QuestCustomer baseQuestCustomer {
            get { return _baseQuestCustomer; }
            // Raises the handler on every non-null assignment, including one that repeats the
            // current customer; assigning null raises nothing.
            set { 
                _baseQuestCustomer = value;
                if (value != null && _onInitBaseQuestCustomer != null) {
                    _onInitBaseQuestCustomer();
                }
            }
        }

        public AchievementQuestRenderer achievementQuestRenderer {
            get { return _achievementQuestRenderer; }
            set { _achievementQuestRenderer = value; }
        }
        
        /// <summary>
        /// Plain counters; nothing in this class reads or changes them.
        /// </summary>
        public int baseQuestCount { get; set; }
        public int executedBaseQuest { get; set; }

        public Dictionary<int, QuestCustomer> questCustomersRepository {
            get { return _questCustomersRepository; }
        }
        
        /// <summary>
        /// Returns false only when a tutorial renderer exists with its arrow shown, its action
        /// locked and multiaction off, and the given controller is null or shows no arrow. Example:
        /// arrow shown, locked, single action and a tc whose isArrowShown is false gives false; any
        /// other combination gives true.
        /// </summary>
        public bool CheckTutorialLock(TutorialController tc) {
            var tqr = tutorialQuestRenderer;
            if (tqr != null) {
                if (tqr.isArrowShown && tqr.isLockedAction && !tqr.isNeedMultiaction) {
                    if (tc == null || !tc.isArrowShown) {
                        return false;
                    }
                }
            }    
            return true;
        }           

        /// <summary>
        /// RandomQuestRenderer shares the additional renderer; InboxQuestRenderer and any unlisted
        /// type return null, as does a renderer that has not been assigned yet.
        /// </summary>
        public static QuestRenderer S_GetRendererByType(QuestRendererTypes questRendererType) {
            switch (questRendererType) {
                case QuestRendererTypes.AdditionalQuestRenderer:
                    return instance.additionalQuestRenderer;

                case QuestRendererTypes.BaseQuestRenderer:
                    return instance.baseQuestRenderer;

                case QuestRendererTypes.InboxQuestRenderer: 
                    break;

                case QuestRendererTypes.NeighbourQuestRenderer:
                    return instance.neigborQuestRenderer;

                case QuestRendererTypes.RandomQuestRenderer:
                    return instance.additionalQuestRenderer;

                case QuestRendererTypes.TriggerQuestRenderer:
                    return instance.triggerQuestRenderer;

                case QuestRendererTypes.TutorialQuestRenderer:
                    return instance.tutorialQuestRenderer;

                case QuestRendererTypes.AchievementQuestRenderer:
                    return instance.achievementQuestRenderer;
            }
            return null;
        }
        
        /// <summary>
        /// Action and FillBasket both map to Action, and every unlisted quest type falls back to
        /// Action as well.
        /// </summary>
        public static GameEventCategories S_QuestTypeToGameEventCategory(QuestTypes questType) {
            switch (questType) {
                case QuestTypes.GatherFruit: return GameEventCategories.Plant;

                case QuestTypes.Earn: return GameEventCategories.Earn;

                case QuestTypes.Produce: return GameEventCategories.Produce;

                case QuestTypes.Upgrade: return GameEventCategories.Upgrade; 

                case QuestTypes.Action:
                case QuestTypes.FillBasket: return GameEventCategories.Action;

                case QuestTypes.Buy: return GameEventCategories.Buy;

                case QuestTypes.UnlockShopLot: return GameEventCategories.Unlock;

                case QuestTypes.Trigger: return GameEventCategories.Trigger;

                case QuestTypes.StartFactory: return GameEventCategories.Factory;

                default: return GameEventCategories.Action;
            }
        }

        /// <summary>
        /// Crystals are given only when the quest grants stars and starsTimout is false; animate
        /// controls just the effect, and starsCount is added to the profile crystals either way.
        /// </summary>
        public static void S_GiveCrystals(BaseQuest quest, bool animate) {
            if (quest.data.giveStars && !quest.starsTimout) {
                if (animate) {
                    GameService.instance.effectManager.PlayMovableChangeEffect(quest.data.starsCount,
                                                                        CurrencyTypes.Crystals,
                                                                        false,
                                                                        null,
                                                                        quest.view,
                                                                        false);
                }
                GameService.instance.gameProgress.profile.profileProgress.progressData.crystals +=  quest.data.starsCount;
            }
        }

        /// <summary>
        /// Currencies without a case map to DigitalDataTypes.None.
        /// </summary>
        public static DigitalDataTypes S_Currency2DigitalData(CurrencyTypes currency) {
            switch (currency) {
                case CurrencyTypes.Crystals: return DigitalDataTypes.Profile_Crystals;

                case CurrencyTypes.Money:  return DigitalDataTypes.Level_Money;

                case CurrencyTypes.Stars: return DigitalDataTypes.Level_Stars;
            }
            return DigitalDataTypes.None;
        }
	}
}
