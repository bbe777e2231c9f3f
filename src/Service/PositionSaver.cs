/*
 * Records positions of placed objects per PositionSaverTypes so they can be recreated later. Add
 * stores descriptors in one SaverItem per type, held both in a list and in a lazily built
 * dictionary keyed by type. Get hands out the first unused matching descriptor and marks it used,
 * and Replay clears those marks. Load fires a dispatcher event and then either instantiates saved
 * prefabs or requests an upgrade from previous roofs. Serialization writes the items as a count
 * plus indexed entries and may save first.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using UnityEngine;

namespace Service
{
	/// <summary>
	/// One saved object. The position is kept as three floats and rebuilt as a new Vector3 on each
	/// read, so changing a component of the returned value leaves the descriptor unchanged. used is
	/// not serialized, so each descriptor reads as unused after deserialization.
	/// </summary>
	[Serializable]
	public class InterLevelSaverDescriptor
	{
		public string prefabName;
		private float x;
		private float y;
		private float z;

		public PositionSaverTypes type;
		public bool rotate;

		[NonSerialized]
		private bool _used;

		public DecorTypes decorType;
		public int positionsCount = 3;

		public Vector3 position
		{
			get
			{
				return new Vector3(x, y, z);
			}
			set
			{
				x = value.x;
				y = value.y;
				z = value.z;
			}
		}

		public bool used
		{
			get
			{
				return _used;
			}
			set
			{
				_used = value;
			}
		}
	}

	/// <summary>
	/// Groups the descriptors of one type. The cache and Add key on the type property, which is
	/// separate from the public _type field; Clone copies both.
	/// </summary>
	[Serializable]
	public class SaverItem
	{
		public SaverItem()
		{
		}

		public PositionSaverTypes _type;
		public List<InterLevelSaverDescriptor> _descriptors;

		public PositionSaverTypes type
		{
			get; set;
		}
		public List<InterLevelSaverDescriptor> descriptors
		{
			get
			{
				if (_descriptors == null)
				{
					_descriptors = new List<InterLevelSaverDescriptor>();
				}

				return _descriptors;
			}
		}

		/// <summary>
		/// Shallow copy: the new list holds the same descriptor objects, so marking one used
		/// through the clone also marks it in the original.
		/// </summary>
		public SaverItem Clone()
		{
			SaverItem res = new SaverItem();
			res._type = _type;
			res.type = type;
			res._descriptors = new List<InterLevelSaverDescriptor>();

			foreach (var item in _descriptors)
			{
				res._descriptors.Add(item);
			}

			return res;
		}
	}

	[Serializable]
	public class PositionSaver : ISerializable
	{
		/// <summary>
		/// Reads back the layout that GetObjectData writes: items.count, then items[0], items[1]
		/// and so on. The type cache is built later, on first use.
		/// </summary>
		public PositionSaver(SerializationInfo info, StreamingContext context)
		{
			int count = info.GetInt32("items.count");
			for (int i = 0; i < count; i++)
			{
				items.Add((SaverItem)info.GetValue("items[" + i.ToString() + "]", typeof(SaverItem)));
			}
		}

		public PositionSaver()
		{
		}

		public List<SaverItem> _items;

		[NonSerialized]
		public bool _loaded;

        /// <summary>
        /// Maps each type to its SaverItem in items. It is built lazily from items and set to null
        /// by Clear, so it is rebuilt after clearing.
        /// </summary>
        private Dictionary<PositionSaverTypes, SaverItem> _cachedItems;

        public bool loaded
		{
			get
			{
				return _loaded;
			}
		}

		private List<SaverItem> items
		{
			get
			{
				if (_items == null)
				{
					_items = new List<SaverItem>();
				}

				return _items;
			}
		}


        private Dictionary<PositionSaverTypes, SaverItem> cachedItems
        {
            get
            {
                if (_cachedItems == null)
                {
                    _cachedItems = _InitCache(items);
                }

                return _cachedItems;
            }
        }

        /// <summary>
        /// Saves first only when the current roof is neither the map nor the main menu and this
        /// saver belongs to the current roof progress. Only the current roof progress can satisfy
        /// the check inside the loop.
        /// </summary>
        public void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			bool save = false;

			if (!GameService.instance.gameWorkflow.model.currentRoof.isMap && !GameService.instance.gameWorkflow.model.currentRoof.isMainMenu)
			{
				foreach (var rp in GameService.instance.gameProgress.profile.profileProgress.roofProgresses)
				{
					if (rp.progressData.positionSaver == this &&  rp == GameService.instance.gameProgress.profile.profileProgress.roofProgress)
					{
						save = true;
					}
				}

				if (save)
				{
					Save();
				}
			}

			info.AddValue("items.count", items.Count);

			for (int i = 0; i < items.Count; i++)
			{
				info.AddValue("items[" + i.ToString() + "]", items[i]);
			}
		}

		/// <summary>
		/// Items are cloned before the optional Clear, and the save event fires in between. If the
		/// list is still empty afterwards, the clones become the items again, so a save that
		/// refills nothing keeps the previous data. loaded is reset so the next Load runs again.
		/// </summary>
		public void Save(bool clear = true)
		{
			_loaded = false;

			List<SaverItem> saved = new List<SaverItem>();

			foreach (var item in items)
			{
				saved.Add(item.Clone());
			}

			if (clear)
			{
				Clear();
			}

			GameService.instance.gameProgress.eventDispatcher.FireEvent(true);

			if (items.Count == 0)
			{
				_items = saved;
			}
		}

		/// <summary>
		/// Runs once until Save resets loaded, and only when GameService allows loading positions.
		/// With saved items it recreates them; with none, it fires the upgrade-from-previous-roofs
		/// event instead.
		/// </summary>
		public void Load()
		{
			if (loaded || !GameService.instance.canLoadPositions)
			{
				return;
			}

			_loaded = true;
			GameService.instance.gameProgress.eventDispatcher.FireEvent(false);

			if (items.Count > 0)
			{
				CreateItems();
			}
			else
			{
				UpgradeItems();
			}
		}


		public void Clear()
		{
			items.Clear();
            _cachedItems = null;
		}

		private void UpgradeItems()
		{
			GameService.instance.gameProgress.eventDispatcher.FireEventUpgradeItemsFromPreviousRoofs();
		}

		public void CreateItems()
		{
			foreach (var item in items)
			{
				foreach (var sd in item.descriptors)
				{
					// Descriptors already handed out by Get, or without a prefab name, are
					// skipped. Each one handled here is marked used, so a second call does not
					// instantiate it again. Unlocked ladders and lifts are marked used but not
					// instantiated.
					if (!sd.used && !string.IsNullOrEmpty(sd.prefabName))
					{
						sd.used = true;
						if (sd.type == PositionSaverTypes.UnlockedLadder || sd.type == PositionSaverTypes.UnlockedLift)
						{
							continue;
						}

						GameObject o = ResourcesService.instance.resourceManager.LoadFromResources(sd.prefabName) as GameObject;

						// Tool types go under the GUI tool box and get their upgrade applied when
						// a valid Tool component is found; everything else goes under the roof.
						// The saved position is set after reparenting, as a world position.
						if (sd.type == PositionSaverTypes.Basket ||
							sd.type == PositionSaverTypes.Can ||
							sd.type == PositionSaverTypes.HaulmBasket ||
							sd.type == PositionSaverTypes.Soil)
						{
                            Tool tool = null;
							o.transform.parent = GuiService.instance.guiManager.toolBox.transform;
                            if (Utils.GetValidatedComponent(o, out tool))
                            {
                                tool.Upgrade(tool.upgradeDescriptor);
                            }
                        }
						else
						{
							o.transform.parent = GuiService.instance.guiManager.roof.transform;
						}
						o.transform.position = sd.position;

                        if (sd.type == PositionSaverTypes.PotStand)
                        {
                            PotStand potStand = o.GetComponent<PotStand>();
                            potStand.RotateAfterLoad(sd.rotate);
                        }
					}
				}
			}
		}

		/// <summary>
		/// Creates the per-type SaverItem on first use and registers it in both the cache and
		/// items, keeping the two in step. Descriptors are appended without duplicate checks and
		/// start unused; the method returns true in every case.
		/// </summary>
		public bool Add(Vector3 pos, PositionSaverTypes type, bool rotate, string prefabName, DecorTypes decorType = DecorTypes.None, int positionsCount = 0)
		{
			SaverItem cachedItem = null;
			if (!cachedItems.TryGetValue(type, out cachedItem))
			{
				cachedItem = new SaverItem();
				cachedItem.type = type;
				cachedItems.Add(cachedItem.type, cachedItem);
				items.Add(cachedItem);
			}
			
			InterLevelSaverDescriptor descriptor = new InterLevelSaverDescriptor();
			descriptor.position = pos;
			descriptor.type = type;
			descriptor.rotate = rotate;
			descriptor.prefabName = prefabName;
			descriptor.used = false;
			descriptor.decorType = decorType;
			descriptor.positionsCount = positionsCount;

			cachedItem.descriptors.Add(descriptor);
			return true;
		}

		/// <summary>
		/// Returns the first unused descriptor whose type, decorType and positionsCount all match,
		/// and marks it used. Each descriptor is handed out once until Replay; null means none is
		/// left. The defaults None and 0 match only descriptors stored with those values.
		/// </summary>
		public InterLevelSaverDescriptor Get(PositionSaverTypes type, DecorTypes decorType = DecorTypes.None, int positionsCount = 0)
		{
			SaverItem cachedItem = null;
			if (cachedItems.TryGetValue(type, out cachedItem))
			{
				foreach (var item in cachedItem.descriptors)
				{
					if (!item.used && item.decorType == decorType && item.positionsCount == positionsCount)
					{
						item.used = true;
						return item;
					}
				}
			}

			return null;
		}

		/// <summary>
		/// Same as Get, but the position must match too; Unity's Vector3 == treats very close
		/// vectors as equal.
		/// </summary>
		public InterLevelSaverDescriptor Get(PositionSaverTypes type, Vector3 pos, DecorTypes decorType = DecorTypes.None, int positionsCount = 0)
        {
            SaverItem cachedItem = null;
            if (cachedItems.TryGetValue(type, out cachedItem))
            {
                foreach (var item in cachedItem.descriptors)
                {
                    if (!item.used && item.decorType == decorType && item.positionsCount == positionsCount && item.position == pos)
                    {
                        item.used = true;
                        return item;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Marks every descriptor unused again, so Get and CreateItems can hand them out another
        /// time.
        /// </summary>
        public void Replay()
		{
			foreach (var item in items)
			{
				foreach (var sd in item.descriptors)
				{
					sd.used = false;
				}
			}
		}

        /// <summary>
        /// Dictionary.Add throws if two items share a type; Add creates only one item per type, so
        /// lists built through it pass.
        /// </summary>
        private Dictionary<PositionSaverTypes, SaverItem> _InitCache(List<SaverItem> cachingData)
        {
            Dictionary<PositionSaverTypes, SaverItem> res = new Dictionary<PositionSaverTypes, SaverItem>(cachingData.Count);

            foreach (SaverItem cachingItem in cachingData)
            {
                res.Add(cachingItem.type, cachingItem);
            }

            return res;
        }
    }
}
