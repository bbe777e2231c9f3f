/*
 * Singleton hub for shop code: it holds the shop manager, renderer, launcher and random-lots
 * objects that others assign, creates a MandatoryLotsManager on demand, and relays buy, cancel,
 * unlock and transaction-step events through delegate fields. Each Fire method invokes its
 * delegate only when one is set, so firing with no subscriber does nothing.
 */
using UnityEngine;

namespace Service
{
	public sealed class ShopService
	{
        /// <summary>
        /// The handler receives the transaction together with its two group counters, read from the
        /// transaction at the moment the event is fired.
        /// </summary>
        public delegate void SetupTransactionNextStepHandler(ShopTransaction transaction, int groupCountCounter, int groupCount, MouseFollowingController mfc);
        public delegate void StartBuyHandler(Lot lot);
        public delegate void FinishBuyHandler(Lot lot);
        public delegate void CancelBuyHandler(Lot lot);
        public delegate void UnlockLotHandler(ShopLot lot);
        
        /// <summary>
        /// Plain delegate fields behind get/set properties: assigning a property replaces all
        /// handlers, while += through the property combines them.
        /// </summary>
        private SetupTransactionNextStepHandler _onSetupTransactionNextStepHandler;
        private StartBuyHandler _onStartBuy;
        private FinishBuyHandler _onFinishBuy;
        private CancelBuyHandler _onCancelBuy;
        private UnlockLotHandler _onUnlockLot;

		/// <summary>
		/// Set from outside; unlike the mandatory lots manager, nothing here creates it.
		/// </summary>
		private ShopManager _shopManager;
		
		private ShopRenderer _shopRenderer;
		private ShopLauncher _shopLauncher;
		private ShopRandomLots _shopRandomLots;

		private MandatoryLotsManager _mandatoryLotsManager;

		// Singleton access.
		private static class Nested
		{
			internal static readonly ShopService   __instance = new ShopService();
		}
    
		public static ShopService instance {
			get { return Nested.__instance; }
		}		

		private ShopService() {
		}

        public SetupTransactionNextStepHandler onSetupTransactionNextStepHandler {
            get { return _onSetupTransactionNextStepHandler; }
            set { _onSetupTransactionNextStepHandler = value;}
        }
        public StartBuyHandler onStartBuy {
            get { return _onStartBuy; }
            set { _onStartBuy = value;}
        }

        public FinishBuyHandler onFinishBuy {
            get { return _onFinishBuy; }
            set { _onFinishBuy = value;}
        }

        public CancelBuyHandler onCancelBuy {
            get { return _onCancelBuy; }
            set { _onCancelBuy = value;}
        }

        public UnlockLotHandler onUnlockLot {
            get { return _onUnlockLot; }
            set { _onUnlockLot = value;}
        }
        
		public ShopManager shopManager {
			get {return _shopManager;}
			set {_shopManager = value;}
		}
		
		public PriceManager priceManager {
		    // Forwards to shopManager, so shopManager must be assigned before this is read.
		    get { return _shopManager.priceManager; }
		}
		
		public ShopRenderer shopRenderer {
			get { return _shopRenderer; }
			set {
				_shopRenderer = value;
			}
		}
        
		public ShopLauncher shopLauncher {
			get { return _shopLauncher; }
			set {
				_shopLauncher = value;
			}
		}

		public ShopRandomLots shopRandomLots {
			get { return _shopRandomLots; }
			set {_shopRandomLots = value;}
		}

		public MandatoryLotsManager mandatoryLotsManager {
			get {
				// Created on the first read and reused afterwards.
				if (_mandatoryLotsManager == null) {
					_mandatoryLotsManager = new MandatoryLotsManager();
				}
				return _mandatoryLotsManager;
			}
		}
        
        public void FireSetupTransactionNextStep(ShopTransaction transaction, MouseFollowingController mfc) {
            // The transaction's counters are read only when a handler exists, so a null
            // transaction raises no error while nobody is subscribed.
            if (_onSetupTransactionNextStepHandler != null) {
                _onSetupTransactionNextStepHandler(transaction, transaction.groupCountCounter, transaction.groupCount, mfc);
            }
        }

        public void FireStartBuy(Lot lot) {
            if (_onStartBuy != null) {
                _onStartBuy(lot);
            }
        }
        
        public void FireFinishBuy(Lot lot) {
            if (_onFinishBuy != null) {
                _onFinishBuy(lot);
            }
        }

        public void FireCancelBuy(Lot lot) {
            if (_onCancelBuy != null) {
                _onCancelBuy(lot);
            }
        }

        public void FireUnlockLot(ShopLot lot) {
            if (_onUnlockLot != null) {
                _onUnlockLot(lot);
            }
        }
	}
}
