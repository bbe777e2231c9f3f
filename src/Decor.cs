/*
 * Keeps a decor object's world position across saves. While the object exists it listens to the
 * game progress position-saver event: on a save request it stores its position under its
 * decorType, and on a load request it moves back to the stored position. The savePosition and
 * loadPosition flags switch each direction off for a single object.
 */
using UnityEngine;
using Service;


public class Decor : MonoBehaviour
{
	public DecorTypes decorType;
    
	public string prefabName = string.Empty;
    
	public bool loadPosition = true;
	public bool savePosition = true;
    
	public int likes;
    
	private Transform _cachedTransform;
	public Transform cachedTransform {
		get {
			if (_cachedTransform == null) {
				_cachedTransform = transform;
			}
			
			return _cachedTransform;
		}
	}

	#region Save & Load
	private void PositionSaverHandler (bool save)
	{
		if (save) {
			if (savePosition)
				_SavePosition ();
		} else {
			if (loadPosition)
				_LoadPosition ();
		}
	}
    
	private void _Handlers (bool addHandlers)
	{
		if (addHandlers) {
			GameService.instance.gameProgress.eventDispatcher.onPositionSaver += PositionSaverHandler;
		} else {
			GameService.instance.gameProgress.eventDispatcher.onPositionSaver -= PositionSaverHandler;
		}
	}	

	#region To override

	#region Position management

	protected void _LoadPosition ()
	{
		InterLevelSaverDescriptor iLSD = GameService.instance.gameProgress.profile.profileProgress.roofProgress.progressData.positionSaver.Get (PositionSaverTypes.Decor, decorType);
		// If no entry is stored for this decor type, the position in the scene is left unchanged.
		if (iLSD == null) {
			return;
		}
		cachedTransform.position = iLSD.position;
	}
    
	protected void _SavePosition ()
	{
		GameService.instance.gameProgress.profile.profileProgress.roofProgress.progressData.positionSaver.Add (cachedTransform.position, PositionSaverTypes.Decor, false, prefabName, decorType);
	}

	#endregion

	#endregion

	#endregion

	#region MonoBehaviour lifecycle

	private void Awake ()
	{
		// Subscribing here and unsubscribing in OnDestroy keeps the dispatcher from calling
		// handlers on destroyed objects.
		_Handlers (true);
	}
    
	private void OnDestroy ()
	{
		_Handlers (false);
	}

	#endregion

}
