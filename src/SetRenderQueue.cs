/*
 * In Awake, sets the render queue of the renderer's shared materials, or of the UIWidget's
 * material when there is no renderer, to the layer's integer value.
 */
using System;
using UnityEngine;

public class SetRenderQueue: MonoBehaviour 
{
	public RenderQueueLayers	layer	=	RenderQueueLayers.Roof;
	
	protected void Awake()
	{
		Material[] m =	null;
		if (renderer == null)
		{
			m	=	new Material[1] {GetComponent<UIWidget>().material};
		}
		else
		{
			m	=	renderer.sharedMaterials;
		}
		
		for (int i = 0; i < m.Length; ++i) {
			m[i].renderQueue = Convert.ToInt32(layer);
		}
	}
}
