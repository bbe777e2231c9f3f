using System.Collections;
using UnityEngine;

/// <summary>
/// Window of the map's level cards. Hiding shrinks the cards to almost nothing and showing grows
/// them back over animationTime seconds; the onCompleteAnimation set when either starts is called
/// when it ends.
/// </summary>
public class GuiMapLevelCardsManager : GuiWindowManager
{
	public delegate void CompleteAnimationHandler();

	/// <summary>
	/// Assigning replaces any earlier handler rather than adding to it.
	/// </summary>
	public CompleteAnimationHandler onCompleteAnimation;

	public float animationTime = 0.3f;

	public override UITypes uiType { get { return UITypes.MapLevelCards; } }

	protected override void _CustomHide()
	{
		StopCoroutine("_Animate");
		StartCoroutine("_Animate", __vectorAlmostZero);
	}

	protected override void _CustomShow()
	{
		StopCoroutine("_Animate");
		StartCoroutine("_Animate", Vector3.one);
	}

	/// <summary>
	/// Scales the window from where it is now, so a show that interrupts a hide grows from the
	/// current size.
	/// </summary>
	private IEnumerator _Animate(Vector3 toScale)
	{
		CompleteAnimationHandler onComplete = onCompleteAnimation;
		Vector3 fromScale = targetWindow.localScale;
		float time = 0f;
		while (time < animationTime)
		{
			time += Time.deltaTime;
			targetWindow.localScale = Vector3.Lerp(fromScale, toScale, time / animationTime);
			yield return null;
		}
		targetWindow.localScale = toScale;

		if (onComplete != null)
		{
			onComplete();
		}
	}
}
