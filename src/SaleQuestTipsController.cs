/*
 * Click-driven tip: a click shows it at once, with no delay or auto-hide, and it stays up until
 * HideTips is called. Showing activates the tip object, places it through the layout controller,
 * and sets the arrow offset and its mirrored scale.
 */
using UnityEngine;

/// <summary>
/// The base _Awake fetches GODataModel and the goTip getter hands it to the tip, so the component
/// is required.
/// </summary>
[RequireComponent(typeof(GODataModel))]
public sealed class SaleQuestTipsController : TipsController
{
    public void ShowTips()
    {
        this._GetTips();

        if (this._layoutController != null)
        {
            TipsPosition pos = this._layoutController.CalculatePosition(this._cachedTips);

            if (pos != null)
            {
                // Unlike the base class, this writes localPosition directly instead of adding the
                // parent's world position.
                this._cachedTips.cachedTransform.localPosition = pos.tipsPosition;

                this._cachedTips.spriteArrow.transform.localPosition = pos.arrowPosition;

                // The sector's ±1 flips multiply the arrow scale captured at load. For example,
                // BottomLeft with a base of (20,30,1) gives (-20,-30,1).
                Vector3 scale= TipsLayoutController.ArrowScale(pos.tipsSector);
                scale.x *= this._cachedTips.baseArrowScale.x;
                scale.y *= this._cachedTips.baseArrowScale.y;
                scale.z *= this._cachedTips.baseArrowScale.z;

                this._cachedTips.spriteArrow.transform.localScale = scale;
            }
        }

        this._cachedTips.ShowTips();
    }

    public void HideTips()
    {
        this._ReleaseTips();
    }

    private void ClickHandler(int mBtnIndex)
    {
        if (this._cachedTips != null)
        {
            // A click on a tip that is already shown does nothing, so only HideTips closes it.
            if (!this._cachedTips.isShown)
            {
                this.ShowTips();
            }
        }
        else
        {
            this.ShowTips();
        }
    }

    /// <summary>
    /// Shows the tips
    /// </summary>
    private void _GetTips()
    {
        this.goTip.SetActiveRecursively(true);
    }

    /// <summary>
    /// Hides the tips
    /// </summary>
    private void _ReleaseTips()
    {
        this.goTip.SetActiveRecursively(false);
        this._cachedTips.HideTips();
    }

    /// <summary>
    /// Replaces the base hover, fast-hover and press wiring with a click handler only.
    /// </summary>
    protected override void _AddHandlers()
    {
        if (this.inputDispatcher != null)
        {
            this.inputDispatcher.onClick += this.ClickHandler;
        }
    }
}
