/*
 * Serializable counters for died, alive and seed plants, with matching enum.
 */
using System;

namespace Service
{
	[Serializable]
	public class PlantStatistic
	{
		public enum StatisticTypes
		{
			Died,
			Alive,
			Seed
		}

		public int diedCounter;
		public int aliveCounter;
		public int seedCounter;
	}
}
