/*
 * Holds the shop's shelves and the lots offered on them. Shelves are created from shelfTypes when
 * first needed and looked up by shelf type through a lazily built dictionary. Init fills them once
 * from launch descriptors by calling AddLot for each lot. AddLot either merges a lot into the
 * matching shop lot on its shelf or, when the price manager has a buy descriptor for it, wraps it
 * in a new numbered shop lot. A new shop lot is registered with the mandatory lots manager, added
 * to the shelf and recorded by uid.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

namespace Service
{
	[Serializable]
	public class Shop
	{
		#region Constructors
		/// <summary>
		/// Set by Init once all descriptors are added; while true, further Init calls return at
		/// once.
		/// </summary>
		public bool 			_inited;
		public ShelfTypes[] 	_shelfTypes;	
		public List<Shelf>		_shelfs;

		private int	_lastUid;		
		#endregion

		private Dictionary<int, ShopLot>			_lots;		
		private Dictionary<ShelfTypes, Shelf>		_cachedShelfs;		
		#region Properties

		public bool inited {
			get {return _inited;}
		}
		
		public ShelfTypes[] shelfTypes {
			get {
				if(_shelfTypes == null)
					_shelfTypes = new ShelfTypes[] { ShelfTypes.Seeds, ShelfTypes.Tools, ShelfTypes.Decorations, ShelfTypes.Factories };
				return _shelfTypes; 
			}
			set {_shelfTypes = value;}
		}
		
		/// <summary>
		/// Creates and registers a shelf on first access, including a type that is missing from
		/// shelfTypes.
		/// </summary>
		public Shelf this [ShelfTypes key] {			
			get {
				Shelf shelf = null;
				if(!cachedShelfs.TryGetValue(key, out shelf)) {
					shelf = _CreateShelf(key);
					cachedShelfs.Add(key, shelf);
					_shelfs.Add(shelf);
				}				
				return shelf;
			}
		}		
		
		private List<Shelf> shelfs {
			get {
				if(_shelfs == null) {
					_shelfs = new List<Shelf>(shelfTypes.Length);
					foreach(ShelfTypes type in shelfTypes)
						_shelfs.Add(_CreateShelf(type));
				}
				return _shelfs;
			}
		}
		
		private Dictionary<ShelfTypes, Shelf> cachedShelfs {
			get {
				if(_cachedShelfs == null)
					_cachedShelfs = _InitCache(shelfs);
				return _cachedShelfs;
			}
		}
		#endregion
		#region Public Methods

		public bool Init(LaunchDescriptor[] descriptors) {
			if(_inited)
				return true;
			
			// A null array returns false and leaves the shop uninitialized, so Init can be called
			// again.
			if(descriptors == null)
				return false;

			foreach(LaunchDescriptor launchDesriptor in descriptors)
				AddLots(launchDesriptor.shelf, launchDesriptor.lots);
			_inited = true;
			return true;
		}		
		
		public void AddLots(Lot[] addedLots) {
			// Each lot goes to the shelf named by its objectType.
			foreach(Lot lot in addedLots)
				AddLot(lot.objectType, lot);
		}
		
		public void AddLots(ShelfTypes shelf, Lot[] addedLots) {
			foreach(Lot lot in addedLots)
				AddLot 	(shelf, lot);
		}
		
		public ShopLot AddLot(ShelfTypes shelf, Lot lot) 
		{
			// A count of 0 is rejected, while -1 marks unlimited stock further down.
			if(lot.count == 0) {
				Debug.LogWarning(string.Format("[AddLot] can't add lot. Count := 0. Lot <-> [st:{0};fct:{1};ft:{2};tt:{3};dt:{4}]",
				                          lot.objectType, lot.factoryType, lot.fruitType, lot.toolType, lot.decorType));
				return null;
			}
			
			// Lots are only added to shelves already in the cache; no shelf is created here.
			if(!cachedShelfs.ContainsKey(shelf)) {
				Debug.LogWarning(string.Format("'{0}' wasn't inited.", shelf));
				return null;
			}
			Shelf shelfCachingObj 	= cachedShelfs[shelf];
			ShopLot shopLot			= null;
			bool	__skipNoChange	= false;

			if(shelfCachingObj.TryToGet(lot, out shopLot)) {//look for shop lot by type optimized
				
				// Unlimited stock absorbs further lots unchanged. Limited stock adds the new count
				// unless the new lot is unlimited or its locked flag differs: an existing count of
				// 2 plus a lot of 3 gives 5. The existing shop lot is returned in every case.
				if(!shopLot.isCountUnlimited) {
					
					if(lot.count == -1) {
						Debug.LogWarning(string.Format("[AddLot] can't add unlimited count of lot to limited. Lot <-> [st:{0};fct:{1};ft:{2};tt:{3};dt:{4}]",
					    	                      lot.objectType, lot.factoryType, lot.fruitType, lot.toolType, lot.decorType));
						__skipNoChange = true;
					}	
					
					if(shopLot.lockedLot != lot.locked) {
						Debug.LogWarning(string.Format("[AddLot] shopLot.locked != lot.locked. Lot <-> [st:{0};fct:{1};ft:{2};tt:{3};dt:{4}]",
					    	                      lot.objectType, lot.factoryType, lot.fruitType, lot.toolType, lot.decorType));
						__skipNoChange = true;
					}

					if(!__skipNoChange)
						shopLot.count += lot.count;
				}
			} else {		
				
				// Without a buy descriptor the lot is not offered, and null is returned.
				ProductBuyDescriptor buyDescriptor = ShopService.instance.priceManager.FindBuyDescriptor(lot);
				if(buyDescriptor != null) {
					shopLot							= new ShopLot();
					shopLot.lot						= lot;
					shopLot.isCountUnlimited 		= lot.count == -1;
					shopLot.count 					= lot.count;
					shopLot.uid						= _lastUid++;

					// A lot already registered as mandatory is unlocked before the shop lot copies
					// the flag; AddMandatoryLot then registers the lot, and it ignores the lot if
					// it is still locked.
					if(lot.locked && ShopService.instance.mandatoryLotsManager.IsMandatoryLot(lot))
						lot.locked	= false; //fix - divide lot and shop lot locked parameters

					ShopService.instance.mandatoryLotsManager.AddMandatoryLot(lot);
					shopLot.lockedLot 				= lot.locked;
					shopLot.productBuyDescriptor 	= buyDescriptor;
					shopLot.shelf					= shelfCachingObj;												
					shelfCachingObj.AddLot(shopLot);							
					
					// Dictionary.Add throws if a uid repeats.
					if(_lots == null)
						_lots = new Dictionary<int, ShopLot>();
					_lots.Add(shopLot.uid, shopLot);				
				}					
			}
			return shopLot;
		}

		/// <summary>
		/// Looks up a lot without adding or merging anything.
		/// </summary>
		public ShopLot FindLot(ShelfTypes shelf, Lot lot) {
			if(!cachedShelfs.ContainsKey(shelf)) {
				Debug.LogWarning(string.Format("'{0}' wasn't inited.", shelf));
				return null;
			}			
			Shelf shelfCachingObj 	= cachedShelfs[shelf];			
			ShopLot shopLot			= null;
			shelfCachingObj.TryToGet(lot, out shopLot);
			return shopLot;
		}
		#endregion
		#region Private methods
		private Dictionary<ShelfTypes, Shelf> _InitCache(List<Shelf> cachingData) 
		{
			Dictionary<ShelfTypes, Shelf> cachedDictionary = new Dictionary<ShelfTypes, Shelf>(cachingData.Count);
			foreach(Shelf shelf in cachingData)
				cachedDictionary.Add(shelf.shelfType, shelf);
			return cachedDictionary;
		}
		
		private Shelf _CreateShelf(ShelfTypes shelfType)
		{
			return new Shelf(shelfType);
		}
		#endregion
	}
}
