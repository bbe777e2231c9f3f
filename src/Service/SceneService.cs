/*
 * Saves and rebuilds scenes of Savable objects. Reading scene gives every Savable found a fresh
 * session uid, records each one's parent uid, and lets onSaveScene handlers append their mementos
 * to one shared list. LoadScene goes the other way: it loads one prefab per memento with the saved
 * uid, places each under its parent or the root, then raises onLoadScene. ResolveLink turns stored
 * uids back into objects through the same uid table.
 */
using UnityEngine;
using System;  
using System.Collections.Generic;  

namespace Service
{
	public sealed class SceneService
	{
		// Delegates
		public delegate void SaveSceneHandler(List<Memento> returnedList);
        public delegate void LoadSceneHandler();

		// Data
		private GameObject _rootObject;
		private Dictionary<int, Savable> _savablesRepo;
		private Dictionary<GameObject, Savable> _goSavablesRepo;
		private Scene _scene;

		// Events
		private event SaveSceneHandler _onSaveScene;
        private event LoadSceneHandler _onLoadScene;

		// Singleton access.
		private static class Nested
		{
			internal static readonly SceneService   __instance = new SceneService();
		}
		public static SceneService instance {
			get { return Nested.__instance; }
		}		

		private SceneService() {
		}

		public SaveSceneHandler onSaveScene {
			get { return _onSaveScene; }
			set { _onSaveScene = value;}
		}

        public LoadSceneHandler onLoadScene {
            get { return _onLoadScene; }
            set { _onLoadScene = value;}
        }

		public GameObject root {
			get { return _rootObject; }
			set { _rootObject = value; }
		}

		/// <summary>
		/// Each read rebuilds the uid tables and assigns new uids, so two reads number the same
		/// objects differently; the mementos of one scene come from a single read.
		/// </summary>
		public Scene scene {
			get {
				Scene tmpScene = new Scene();				
				_scene = tmpScene;
				
				_UpdateSavableUid();
        		_UpdateSavableParent();
				tmpScene.mementos = _FireSaveScene();				
				
				return tmpScene;
			}
			// The setter only stores the value; LoadScene works from its argument instead.
			set {
				_scene = value;				
			} 			
		}

		public void LoadScene(Scene loadedScene) {
			_CreateGameObjects(loadedScene);
			_SetupObjectHierarchy();
			_FireLoadScene();
		}

		/// <summary>
		/// A uid missing from _savablesRepo makes the dictionary indexer throw
		/// KeyNotFoundException.
		/// </summary>
		public T ResolveLink<T>(int uid) where T:Component {
			return _savablesRepo[uid].gameObject.GetComponent<T>();
		}

        public GameObject ResolveLink(int uid) {
            return _savablesRepo[uid].gameObject;
        }

		// Helpers
		private List<Memento> _FireSaveScene() {
			List<Memento> tmpList = new List<Memento>();
			if (_onSaveScene != null) {
				_onSaveScene(tmpList);
			}
			return tmpList;
		}

        private void _FireLoadScene() {
            if (_onLoadScene != null) {
                _onLoadScene();
            }
        }

		private void _UpdateSavableUid() {
			System.Object[] tmpObjectArray = GameObject.FindObjectsOfType(typeof(Savable));
			
			_savablesRepo = new Dictionary<int, Savable>();
			_goSavablesRepo = new Dictionary<GameObject,Savable>();
			foreach (System.Object tmpObject in tmpObjectArray) {
				Savable tmpSavable = (Savable)tmpObject;
				// Uids come from Utils.SGenerateSessionGuid; Add throws if one is ever repeated.
				tmpSavable.uid = Utils.SGenerateSessionGuid();
				_goSavablesRepo.Add(tmpSavable.gameObject, tmpSavable);
				_savablesRepo.Add(tmpSavable.uid, tmpSavable);
			}
		}

		private void _UpdateSavableParent() {
			GameObject tmpGo;
			foreach (Savable tmpSavable in _savablesRepo.Values) {
				tmpGo = tmpSavable.gameObject.transform.parent != null ? tmpSavable.gameObject.transform.parent.gameObject : null;
				// A parent that is not in the Savable table is treated like no parent and stored
				// as -1, which puts the object under the root on load.
				if (tmpGo != null && _goSavablesRepo.ContainsKey(tmpGo)) {
					tmpSavable.parent = _goSavablesRepo[tmpGo].uid;
				}
				else {
					tmpSavable.parent = -1;
				}
			}
		}


		private void _CreateGameObjects(Scene loadedScene) {
			_savablesRepo = new Dictionary<int, Savable>(loadedScene.mementos.Count);

			foreach (Memento memento in loadedScene.mementos) {
				GameObject tmpGo = ResourcesService.instance.resourceManager.LoadFromResources(memento.prefabName) as GameObject;
				Savable tmpSavable = tmpGo.GetComponent<Savable>();
				tmpSavable.uid = memento.uid;
				tmpSavable.loadedMemento = memento;

				_savablesRepo.Add(tmpSavable.uid, tmpSavable);
			}
		}
		
		/// <summary>
		/// Runs only after every object has been created, because a parent may come later in the
		/// memento list than its child; root must be set before loading.
		/// </summary>
		private void _SetupObjectHierarchy() {
			foreach (Savable tmpSavable in _savablesRepo.Values) {
				if (tmpSavable.parent == -1) {
					tmpSavable.cachedTransform.parent = _rootObject.transform;
				}
				else {
					tmpSavable.cachedTransform.parent = _savablesRepo[tmpSavable.parent].cachedTransform;
				}
			}
		}
	}
}
