/*
 * Records the object's layer and the 3D model's starting rotation, local position and scale, and
 * registers itself as d3Controller on the object's SharedData. The capture runs in _Awake and
 * again in ComponentStageInit, and the registration happens in _Start, in ComponentStageInit and
 * when an OnResolveSharedData broadcast arrives.
 */
using UnityEngine;

public class _3DController : BaseBehaviour
{
	public Transform go3dModel;
	
	public Transform goParent;
	
	public Vector3 modelEulerAngles = new Vector3(-90f, 0f, 0f);
	
	public Vector3 modelPosition = new Vector3(0.5f, 0f, -0.25f);
	
	public Vector3 modelScale = new Vector3(1f, 1f, 1f);
	
	private int _baseLayer;
	
	/// <summary>
	/// These stay at identity values when go3dModel is not set.
	/// </summary>
	private Vector3 _baseEulerAngles = Vector3.zero;
	
	private Vector3 _basePosition = Vector3.zero;
	
	private Vector3 _baseScale = Vector3.one;
	
	public int baseLayer
	{
		get
		{
			return _baseLayer;
		}
	}
	
	public Vector3 baseEulerAngles
	{
		get
		{
			return _baseEulerAngles;
		}
	}
	
	public Vector3 basePosition
	{
		get
		{
			return _basePosition;
		}
	}
	
	public Vector3 baseScale
	{
		get
		{
			return _baseScale;
		}
	}
	
	protected override void OnResolveSharedData(SharedData sharedData)
	{
		base.OnResolveSharedData(sharedData);
		if (sharedData != null)
		{
			sharedData.d3Controller = this;
		}
	}
	
	protected override void _Awake()
	{
		base._Awake();
		_baseLayer = base.gameObject.layer;
		
		if (go3dModel != null)
		{
			// eulerAngles is the world rotation, while position and scale are taken in local
			// space.
			_baseEulerAngles = go3dModel.eulerAngles;
			_basePosition = go3dModel.localPosition;
			_baseScale = go3dModel.localScale;
		}
	}
	
	protected override void _Start()
	{
		base._Start();
		if (sharedData != null)
		{
			sharedData.d3Controller = this;
		}
	}
	
	public override void ComponentStageInit()
	{
		base.ComponentStageInit();
		_baseLayer = base.gameObject.layer;
		
		if (go3dModel != null)
		{
			_baseEulerAngles = go3dModel.eulerAngles;
			_basePosition = go3dModel.localPosition;
			_baseScale = go3dModel.localScale;
		}
		if (sharedData != null)
		{
			sharedData.d3Controller = this;
		}
	}
}
