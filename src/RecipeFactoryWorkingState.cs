/*
 * Timed working state of a recipe factory that plays its effects itself. A looping effect replaces
 * the state's current effect and is started as the new one. A one-shot effect takes the given
 * duration unless that is -1, and is handed to the effect manager. When no factory is set, the
 * link is found in the parent objects.
 */
using UnityEngine;

using Service;

[AddComponentMenu("Game/States/Time/Recipe Factory/Working State")]
public class RecipeFactoryWorkingState : TimeState
{
	public RecipeFactory recipeFactory;

	protected override void _PlayEffect(EffectTypes effectType, Transform parent, float duration)
	{
		Effect effect;
		if (GameService.instance.effectManager.GetEffect(effectType, parent, true, out effect))
		{
			if (effect.effectDescriptor.loop)
			{
				this._ReleaseEffect();
				this._effect = effect;
				this._effect.Start();
			}
			else
			{
				if (duration != -1)
				{
					effect.duration = duration;
				}

				GameService.instance.effectManager.PlayControlledEffect(effect, 0f);
			}
		}
	}
	
	#region ILinkStageInit implementation

	protected override void _Awake()
	{
		base._Awake();
		
		if (this.recipeFactory == null)
		{
			this.recipeFactory = NGUITools.FindInParents<RecipeFactory>(this.gameObject);
		}		
	}

	public override void LinkStageInit()
	{
		base.LinkStageInit();

		if (this.recipeFactory == null)
		{
			this.recipeFactory = NGUITools.FindInParents<RecipeFactory>(this.gameObject);
		}
	}

	#endregion
}
