/*
 * Keeps fill visuals in step with a Tool. On each slider update it scales the first N level
 * transforms to one and the rest to zero, and picks a 2D sprite by fill fraction. In dev context,
 * Awake and Start link the tool, subscribe and draw at once. Otherwise InitContext registers three
 * stage interfaces: LinkStageInit finds the tool, HandlersStageInit subscribes, and
 * ComponentStageInit draws.
 */
using UnityEngine;

public class FilledViewController : MonoBehaviour, ILinkStageInit, IHandlersStageInit, IComponentStageInit
{
	public Tool tool;
	public Transform[] filledLevels;
	public string[] filledLevels2d;
	public tk2dSprite filledSprite2d;

	/// <summary>
	/// True from the start in dev context; otherwise set by ComponentStageInit.
	/// </summary>
	protected bool _initedComponent = Service.ContextService.dev;

	void Awake()
	{
		if(!Service.ContextService.dev)
			return;

		if(tool == null)
			tool = GetComponent<Tool>();
	}

	protected virtual void Start ()
	{
		if(!Service.ContextService.dev)
			return;

		if(tool != null && filledLevels != null && filledLevels.Length > 0)
		{
			tool.onUpdateSliderData += UpdateSliderDataHandler;
			UpdateSliderDataHandler();
		}
	}


	protected virtual void UpdateSliderDataHandler()
	{
		float max = tool.capacity;

		float filled = tool.filled;
		float percent = filled / max;

		// For example, 3 of 10 filled with 4 levels gives 1.2, which rounds to 1, so only the
		// first level is shown.
		int index = System.Convert.ToInt32(percent * filledLevels.Length);
		for(int i = 0; i < filledLevels.Length; i++)
		{
			if(i < index)
				filledLevels[i].localScale = Vector3.one;
			else
				filledLevels[i].localScale = Vector3.zero;
		}
		
		if(filledSprite2d != null)
		{
			if(filled == 0)
				filledSprite2d.renderer.enabled = false;
			else
				filledSprite2d.renderer.enabled = true;
		}
		
		// Skipped when the basket is empty, since the sprite was already hidden above.
		if(filledSprite2d != null && filledLevels2d.Length != 0 && percent != 0)
		{
			// Takes one less than the rounded share, floored at zero. A 50% fill with 4 names
			// picks index 1, a full tool picks the last, and 10% gives 0 after the floor.
			index = Mathf.Max(0, System.Convert.ToInt32(percent * filledLevels2d.Length) - 1);
			filledSprite2d.spriteId = filledSprite2d.GetSpriteIdByName(filledLevels2d[index]);
		}
	}

	#region ILinkStageInit implementation

	public virtual void LinkStageInit ()
	{
		if(tool == null)
			tool = GetComponent<Tool>();
	}

	#endregion

	#region IHandlersStageInit implementation

	public virtual void HandlersStageInit ()
	{
		if(tool != null && filledLevels != null && filledLevels.Length > 0)
		{
			tool.onUpdateSliderData += UpdateSliderDataHandler;
		}
	}

	#endregion

	#region IComponentStageInit implementation

	public virtual void ComponentStageInit ()
	{
		_initedComponent = true;

		// This first draw needs the tool found in LinkStageInit.
		if(tool != null && filledLevels != null && filledLevels.Length > 0)
		{
			UpdateSliderDataHandler();
		}
	}

	#endregion

	protected virtual void _InitContext()
	{
		Service.ContextService.instance.AddStage(this as ILinkStageInit);
		Service.ContextService.instance.AddStage(this as IHandlersStageInit);
		Service.ContextService.instance.AddStage(this as IComponentStageInit);
	}

	public void InitContext()
	{
		_InitContext();
	}
}
