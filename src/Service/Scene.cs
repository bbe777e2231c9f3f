/*
 * Serializable holder for the list of mementos that make up one saved scene.
 */
using UnityEngine;
using System;  
using System.Collections.Generic;

namespace Service
{
	[Serializable]
	public class Scene
	{
		private List<Memento> _mementos;
		
		public List<Memento> mementos {
			get { return _mementos; }
			set { _mementos = value;}
		}
	}
}
