/*
 * Passes this object's shelf to the scroll controller on every enable, and also at Start when
 * useAtStart is set.
 */
using UnityEngine;

public class UIDragCameraExt : UIDragCamera
{
	public ScrollController scrollController;
	public ShopShelf shelf;
	public bool useAtStart;

	void OnEnable()
	{
		if (scrollController != null)
		{
			scrollController.shelf = shelf;
		}
	}

	void Start()
	{
		if (useAtStart && scrollController != null)
		{
			scrollController.shelf = shelf;
		}
	}
	
}
