using UnityEngine;

namespace Extensions
{
	public static class GameObjectExtensions
	{
		/// <summary>
		/// Extension form of Utils.SSetLayer.
		/// </summary>
		public static void SSetLayer(this GameObject target, int layer, bool recursively)
		{
			Utils.SSetLayer(target, layer, recursively);
		}
	}
}
