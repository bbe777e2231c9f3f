/*
 * Gives global access to the scene's cameras through a singleton and static S-prefixed wrappers.
 * The first call that needs them caches every Camera found in the scene, and Reset searches again
 * to pick up cameras created since. Cameras are matched by substring of their name, so one name
 * can select several. PushState and PopState save and restore each cached camera's game-object
 * active flag on a stack, while the turn methods set both that flag and the camera's enabled flag.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Service
{
	public sealed class CameraService
	{
		private class Nested
		{
			internal readonly static CameraService __instance = new CameraService();
		}
        
        private Stack<List<bool>> _states = new Stack<List<bool>>();
        private UnityEngine.Object[] _allCameras;

        private CameraService()
        {
        }

        public static CameraService instance
        {
            get
            {
                return Nested.__instance;
            }
        }

        #region [static]
        #region Service
        public static void SPushState()
        {
            var instance = CameraService.instance;
            instance.PushState();
        }
        public static void SPopState()
        {
            var instance = CameraService.instance;
            instance.PopState();
        }
        public static void SReset()
        {
            var instance = CameraService.instance;
            instance.Reset();
        }
        #endregion
        #region Processor
        public static void STurnOffAllCamerasExcept(string exceptedCameraName)
        {
            var instance = CameraService.instance;
            instance.TurnOffAllCamerasExcept(exceptedCameraName);
        }
        public static void STurnOnAllCamerasExcept(string exceptedCameraName)
        {
            var instance = CameraService.instance;
            instance.TurnOnAllCamerasExcept(exceptedCameraName);
        }
        public static void STurnOnAllCameras()
        {
            var instance = CameraService.instance;
            instance.TurnOnAllCameras();
        }
        public static void STurnCamera(string cameraName, bool turnOn)
        {
            var instance = CameraService.instance;
            instance.TurnCamera(cameraName, turnOn);
        }
        public static void SMoveCamera(string cameraNameFrom, string cameraNameTo)
        {
            var instance = CameraService.instance;
            instance.MoveCamera(cameraNameFrom, cameraNameTo);
        }
        #endregion
		#endregion
        #region [non static]
         
        private void PushState()
        {
            if (_allCameras == null)
            {
                _allCameras = UnityEngine.Object.FindObjectsOfType(typeof(Camera));
            }

            // Records only gameObject.active, in cache order; the enabled flags are not saved.
            var camerasState = _allCameras.Cast<Camera>().Select(cam => cam.gameObject.active).ToList();
            _states.Push(camerasState);
        }

        /// <summary>
        /// Restores by position, so the cache must be the same array as at the matching push; a
        /// Reset in between can pair states with the wrong cameras. An empty stack does nothing.
        /// </summary>
        private void PopState()
        {
            if (_states.Count > 0)
            {
                var camerasState = _states.Pop();
                var i = 0;
                foreach (var cam in _allCameras)
                {
                    (cam as Camera).gameObject.active = camerasState[i++];
                }
            }
        }

        /// <summary>
        /// Names are matched with Contains. For example, "Main" keeps both "MainCamera" and
        /// "MainUI" on and turns every other cached camera off.
        /// </summary>
        private void TurnOffAllCamerasExcept(string exceptedCameraName)
        {
            if (_allCameras == null)
            {
                _allCameras = UnityEngine.Object.FindObjectsOfType(typeof(Camera));
            }
            foreach (Camera cam in _allCameras)
            {
                if (cam.name.Contains(exceptedCameraName))
                {
                    cam.gameObject.active = cam.enabled = true;
                }
                else
                {
                    cam.gameObject.active = cam.enabled = false;
                }
            }
        }

        /// <summary>
        /// The inverse of TurnOffAllCamerasExcept: matching cameras go off and all others on.
        /// </summary>
        private void TurnOnAllCamerasExcept(string exceptedCameraName)
        {
            if (_allCameras == null)
            {
                _allCameras = UnityEngine.Object.FindObjectsOfType(typeof(Camera));
            }
            foreach (Camera cam in _allCameras)
            {
                if (cam.name.Contains(exceptedCameraName))
                {
                    cam.gameObject.active = cam.enabled = false;
                }
                else
                {
                    cam.gameObject.active = cam.enabled = true;
                }
            }
        }

        private void TurnOnAllCameras()
        {
            if (_allCameras == null)
            {
                _allCameras = UnityEngine.Object.FindObjectsOfType(typeof(Camera));
            }
            foreach (Camera cam in _allCameras)
            {
                cam.enabled = cam.gameObject.active = true;
            }
        }

        /// <summary>
        /// Only matching cameras change; the rest keep their state.
        /// </summary>
        private void TurnCamera(string cameraName, bool turnOn)
        {
            if (_allCameras == null)
            {
                _allCameras = UnityEngine.Object.FindObjectsOfType(typeof(Camera));
            }
            foreach (Camera cam in _allCameras)
            {
                if (cam.name.Contains(cameraName))
                {
                    cam.enabled = cam.gameObject.active = turnOn;
                }
            }
        }

        /// <summary>
        /// Moves the first camera matching cameraNameFrom toward the position of the first camera
        /// matching cameraNameTo. It uses the CameraMovementController on that camera or its
        /// children, so both names must match a camera.
        /// </summary>
        private void MoveCamera(string cameraNameFrom, string cameraNameTo)
        {
            var firtsCam = this.getCamera(cameraNameFrom);
            var sceondCam = this.getCamera(cameraNameTo);

            var position = firtsCam.GetComponentInChildren<CameraMovementController>();
            position.FireTargetChanged(sceondCam.transform.position, "CameraService.MoveCamera");
        }

        /// <summary>
        /// Returns the first cached camera whose name contains cameraName, or null.
        /// </summary>
        public Camera getCamera(string cameraName)
        {
            if(_allCameras == null)
            {
                _allCameras = Camera.FindObjectsOfType(typeof(Camera));
            }
            
            foreach(Camera cam in _allCameras)
            {
                if(cam.name.Contains(cameraName))
                {
                    return cam;
                }
            }
            
            return null;
        }

        /// <summary>
        /// Replaces the cache with a fresh search; states already pushed still follow the old
        /// order.
        /// </summary>
        public void Reset()
        {
            _allCameras = null;
            _allCameras = UnityEngine.Object.FindObjectsOfType(typeof(Camera));
        }

        /// <summary>
        /// Reads only the cache, so a call that fills it must come first.
        /// </summary>
        public void Log()
        {
            var sb = new StringBuilder();
            foreach (Camera cam in _allCameras)
            {
                sb.Append(cam.name);
                sb.Append("[active:").Append(cam.gameObject.active).Append("]");
                sb.Append("[enabled:").Append(cam.enabled).Append("]");
                sb.Append("\n");
            }
            Debug.Log(sb.ToString());
        }
        #endregion
    }
}
