/*
 * Singleton registry of actuators: a settable main actuator and a list returned live, so callers
 * add and remove entries on it directly.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Service
{
	public sealed class ActuatorsService
	{
		private class Nested
		{
			internal readonly static ActuatorsService __instance = new ActuatorsService();
		}
		
		private Actuator _mainActuator = null;
		private List<Actuator> _actuators = new List<Actuator>();

		private ActuatorsService()
		{ 
			_actuators = new List<Actuator>();
		}

		public static ActuatorsService instance
		{
			get 
			{
				return Nested.__instance;
			}
		}

		public Actuator MainActuator {
			get {
				return _mainActuator;
			}
			set {
				_mainActuator = value;
			}
		}
		
		/// <summary>
		/// There is no setter, so the list object itself never changes after construction.
		/// </summary>
		public List<Actuator> Actuators {
			get {
				return _actuators;
			}
		}
	}

}
