/*
 * Serializable upgrade state for one tool: level, capacity and a repeat count. Level and capacity
 * only grow, and each increase fires an event carrying the tool type with the old and new values.
 */
using UnityEngine;

namespace Service
{
	[System.Serializable]
	public class UpgradeDescriptor_
	{
		public UpgradeLevel _upgradeLevel;
		public int _repeat;
		public ToolTypes _toolType = ToolTypes.None;
		public int _capacity = 3;

		public UpgradeDescriptor_(ToolTypes toolType)
		{
			this._toolType = toolType; 
		}

		public UpgradeLevel upgradeLevel
		{
			get
			{
				return this._upgradeLevel;
			}
			set
			{
				if(this._upgradeLevel >= value)
					return;

				var gameProgress = GameService.instance.gameProgress;

				var oldLevel = this._upgradeLevel;
				this._upgradeLevel = value;
				gameProgress.eventDispatcher.FireEvent(this._toolType, oldLevel, value);
			}
		}

		public int capacity
		{
			get
			{
				return this._capacity;
			}
			set
			{
				// Values not above the current one are ignored without an event: from 3, setting 5
				// fires (tool, 3, 5), then setting 4 does nothing.
				if(this._capacity >= value)
					return;

				var gameProgress = GameService.instance.gameProgress;

				var oldCapacity = this._capacity;
				this._capacity = value;
				gameProgress.eventDispatcher.FireEvent(this._toolType, oldCapacity, value);
			}
		}

		public int repeat
		{
			get
			{
				return this._repeat;
			}
			set
			{
				this._repeat = value;
			}
		}
	}
}
