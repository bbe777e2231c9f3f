/*
 * Tracks two lists of lots for the shop: copies of unlocked lots registered as mandatory, and
 * copies of limited lots the player has bought. Each list is mirrored by a dictionary keyed by lot
 * uid, built from the list on first access. Purchases are counted per uid in the bought
 * dictionary. CanBuy subtracts that count from a shop lot's stock, then ExistItem checks the scene
 * for an object already placed or a multi-price tier used up. Lists and dictionaries must change
 * together, as AddBoughtLot, AddMandatoryLot and Reset do.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

namespace Service
{
	[Serializable]
	public class MandatoryLotsManager
	{
		#region Constructos
		public List<Lot> _boughtLots;
		public List<Lot> _mandatoryShopLots;
		#endregion
		
		/// <summary>
		/// Lookup by uid, built from mandatoryShopLots on first access; a repeated uid in the list
		/// makes building throw, since Dictionary.Add rejects duplicate keys.
		/// </summary>
		private Dictionary<int, Lot> 		_cachedLots;
		/// <summary>
		/// Maps lot uid to purchase count; entries built from the saved list start at 0, while a
		/// first purchase recorded by AddBoughtLot starts at 1.
		/// </summary>
		private Dictionary<int,int>_cachedBoughtLots;
		
		#region Properties
		public List<Lot> mandatoryShopLots {
			get {
				if(_mandatoryShopLots == null)
					_mandatoryShopLots = new List<Lot>();
				return _mandatoryShopLots;
			}
		}
		
		public List<Lot> boughtLots {
			get {
				if(_boughtLots == null)
					_boughtLots = new List<Lot>();
				return _boughtLots;
			}
		}
		
		private Dictionary<int, Lot> cachedLots {
			get {
				if(_cachedLots == null)
					_cachedLots = _InitCache(mandatoryShopLots);
				return _cachedLots;
			}
		}
		
		private Dictionary<int,int> cachedBoughtLots {
			get {
				if(_cachedBoughtLots == null)
					_cachedBoughtLots = _InitBoughtCache(boughtLots);
				return _cachedBoughtLots;
			}
		}
		#endregion
		#region Methods
		public bool AddBoughtLot(ShopLot shopLot) 
		{
			// Unlimited lots are not counted, and the call reports false.
			if(shopLot.isCountUnlimited)
				return false;
			
			if(!cachedBoughtLots.ContainsKey(shopLot.lot.uid)) {
				boughtLots.Add(new Lot(shopLot.lot));
				cachedBoughtLots.Add(shopLot.lot.uid, 1);
			} else {
				cachedBoughtLots[shopLot.lot.uid]++;
			}
			return true;
		}
		
		public bool AddMandatoryLot(Lot lot) 
		{
			// Locked lots are refused, and so is a uid that is already registered; only a copy of
			// the lot is stored.
			if(lot.locked) return false;
			
			if(!cachedLots.ContainsKey(lot.uid)) {
				Lot cLot = new Lot(lot);
				mandatoryShopLots.Add(cLot);
				cachedLots.Add(cLot.uid, cLot);
				return true;
			}
			else {
				return false;
			}
		}
		
		public void Reset()
		{
			mandatoryShopLots.Clear();
			boughtLots.Clear();
			cachedLots.Clear();
			cachedBoughtLots.Clear();
		}
		
		public bool CanBuy(ShopLot shopLot, ProductBuyDescriptor pbd) 
		{
			// Unlimited stock is always buyable, and ExistItem is not consulted.
			if(shopLot.isCountUnlimited)
				return true;
			
			int count =	0;
			int lotCount = shopLot.count;
			if(cachedBoughtLots.TryGetValue(shopLot.lot.uid, out count))
				lotCount -= count;
			
			// The reduced stock is written back to the shop lot only while it stays positive: with
			// count 3 and 2 bought it becomes 1, while with 3 bought the count stays 3.
			if(lotCount > 0)
				shopLot.count = lotCount;

			return !ExistItem(shopLot, pbd);
		}

		public bool ExistItem(ShopLot shopLot, ProductBuyDescriptor pbd) {
			// A stock of 0 or 1 means a single item, so a matching object already in the scene
			// counts as owned.
			if (shopLot.count == 1 || shopLot.count == 0)
			{
				if (!pbd._isMultiPrice)
				{
					// Instantiated prefabs carry the "(Clone)" suffix, so that name is tried
					// before the bare prefab name.
					GameObject pref = GameObject.Find(pbd.prefabName + "(Clone)");
					if(pref == null)
						pref = GameObject.Find(pbd.prefabName);

					if(pref != null)
					{
						if(shopLot.lot.toolType == ToolTypes.None)
						{
							return true;
						}
						else
						{
							D3Tool tool = pref.GetComponent<D3Tool>();
							// A tool counts as owned when the lot has no upgrade level or the
							// requested capacity does not exceed the placed tool's capacity.
							if(pbd.lot.upgradeLevel == UpgradeLevel.None 
								|| pbd.capacity <= tool.toolCapacity)
							{
								return true;
							}
						}
					}
				}
			}
			
			if (pbd._isMultiPrice) 
			{
				int count = 0;
				foreach (MouseDispatcher md in UnityEngine.Object.FindObjectsOfType(typeof(MouseDispatcher)))
				{
					if(md.name == pbd.prefabName + "(Clone)" || md.name == pbd.prefabName)
					{
						count+= 1;
					}
				}
				// Matching scene objects are counted, one tier per groupCount objects. For
				// example, 5 objects with groupCount 2 give index 2, which is stored on pbd;
				// against 3 prices that leaves the item buyable.
				if (shopLot.lot.groupCount > 1)
					pbd.multipriceIndex = count / shopLot.lot.groupCount;
				else
					pbd.multipriceIndex = count;

				if(pbd.multipriceIndex < pbd.multiprices.Count)
					return false;
				else
					return true;
			}			
			return false;
		}

		public bool IsMandatoryLot(Lot lot) 		
		{
			return cachedLots.ContainsKey(lot.uid);
		}

		#endregion
		#region Private methods
		private Dictionary<int, Lot> _InitCache(List<Lot> cachingData) 
		{
			Dictionary<int, Lot> cachedDictionary = new Dictionary<int, Lot>(cachingData.Count);
			foreach(Lot lot in cachingData)
				cachedDictionary.Add(lot.uid, lot);
			return cachedDictionary;
		}		
		
		private Dictionary<int, int> _InitBoughtCache(List<Lot> cachingData) 
		{
			Dictionary<int, int> cachedDictionary = new Dictionary<int, int>(cachingData.Count);
			foreach(Lot lot in cachingData)
				cachedDictionary.Add(lot.uid, 0);
			return cachedDictionary;
		}
		#endregion	
	}		
}
