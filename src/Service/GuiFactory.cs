using System.Collections.Generic;
using UnityEngine;
using Util;

namespace Service
{
	/// <summary>
	/// Makes tips and warning messages from pools of the prefabs that GuiConfigurator hands over,
	/// and takes them back.
	/// </summary>
	public class GuiFactory
	{
		private GameObject[] _prefabs;
		private Dictionary<RecyclerTypes, ObjectRecycler> _recyclers = new Dictionary<RecyclerTypes, ObjectRecycler>();

		/// <summary>
		/// prefabs are, in this order, the tip and the message prefab.
		/// </summary>
		public void Init(GameObject[] prefabs)
		{
			_prefabs = prefabs;
			Reset();
		}

		/// <summary>
		/// Starts the pools again after a level load; copies the old scene held are gone.
		/// </summary>
		public void Reset()
		{
			_recyclers.Clear();
			if (_prefabs == null)
			{
				return;
			}

			_recyclers[RecyclerTypes.Tips] = new ObjectRecycler(_prefabs[0], 1);
			_recyclers[RecyclerTypes.WarnMessage] = new ObjectRecycler(_prefabs[1], 1);
		}

		public Tips GetTips(TipsDefinition tipsDefinition, GameObject parent)
		{
			GameObject go = _GetObject(RecyclerTypes.Tips, parent);
			if (go == null)
			{
				return null;
			}

			Tips tips = go.GetComponent<Tips>();
			UpdateTipsData(tipsDefinition, tips);
			return tips;
		}

		/// <summary>
		/// Lays the tip out and fills it as the definition says.
		/// </summary>
		public void UpdateTipsData(TipsDefinition tipsDefinition, Tips tips)
		{
			tips.transform.localPosition = tipsDefinition.tipsPosition;
			tips.transform.localScale = tipsDefinition.tipsScale;
			tips.sharedData = tipsDefinition.sharedData;

			if (tips.title != null)
			{
				tips.title.text = tipsDefinition.tipsTitle;
				tips.title.transform.localPosition = tipsDefinition.titlePosition;
				tips.title.transform.localScale = tipsDefinition.titleScale;
			}

			if (tips.description != null)
			{
				tips.description.text = tipsDefinition.tipsDescription;
				tips.description.transform.localPosition = tipsDefinition.descriptionPosition;
				tips.description.transform.localScale = tipsDefinition.descriptionScale;
			}

			if (tips.background != null)
			{
				tips.background.transform.localPosition = tipsDefinition.backgroundPosition;
				tips.background.transform.localScale = tipsDefinition.backgroundScale;
			}

			if (tips.icon != null)
			{
				if (tipsDefinition.spriteCollection != null)
				{
					tips.icon.SwitchCollectionAndSprite(tipsDefinition.spriteCollection.spriteCollection, tipsDefinition.spriteId);
				}
				tips.icon.transform.localPosition = tipsDefinition.iconPosition;
				tips.icon.transform.localScale = tipsDefinition.iconScale;
			}
		}

		public WarnMessage GetWarnMessage(string message, GameObject parent)
		{
			GameObject go = _GetObject(RecyclerTypes.WarnMessage, parent);
			if (go == null)
			{
				return null;
			}

			WarnMessage warnMessage = go.GetComponent<WarnMessage>();
			warnMessage.labelMessage.text = message;
			return warnMessage;
		}

		public void ReleaseObject(GameObject go, RecyclerTypes recyclerType)
		{
			_recyclers[recyclerType].FreeObject(go);
		}

		/// <summary>
		/// Null until GuiConfigurator has handed over the prefabs.
		/// </summary>
		private GameObject _GetObject(RecyclerTypes recyclerType, GameObject parent)
		{
			ObjectRecycler recycler;
			if (!_recyclers.TryGetValue(recyclerType, out recycler))
			{
				return null;
			}

			GameObject go = recycler.nextFree;
			go.transform.parent = parent.transform;
			return go;
		}
	}
}
