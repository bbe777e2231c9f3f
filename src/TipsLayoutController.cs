using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Dynamic position of tip. 
/// Register common and specifically positions in <see cref="_tipsPositions" /> of subclass (e.g.<see cref="ToolTipsLayoutController" />)
/// which calculate final point of tip and coordinates of its arrow 
/// using the boundaries of the dispatcher screen in <see cref="_TipsPosition(Vector3, Vector3, int, int, float, float, float, float)" />
/// <seealso cref="CalculatePosition(GOTips)" />
/// <seealso cref="_tipsPositions" /> 
/// <seealso cref="_TipsPosition(Vector3, Vector3, int, int, float, float, float, float)" />
/// </summary>
[Serializable]
public class TipsPosition
{
    /// <summary>
    /// Tips position
    /// </summary>
    public Vector3 tipsPosition;
    /// <summary>
    /// Arrow position
    /// </summary>
    public Vector3 arrowPosition;
    public TipsSector tipsSector;

	public TipsPosition()
	{}

    public TipsPosition(Vector3 tp, Vector3 ap, TipsSector ts)
    {
        this.tipsPosition = tp;
        this.arrowPosition = ap;
        this.tipsSector = ts;
    }

}

/// <summary>
/// register dims of tips for each dispatcher `Vector(TipsPosition)` and next calculate it in `_TipsPosition`
/// call `CalculatePosition` in `TipsController._ShowTips` for update a position of tips and arrow sign
/// </summary>
/// <seealso cref="baseTipsPositions" />
/// <seealso cref="_cachedTipsPositions" />
/// <seealso cref="TipsPosition" />
/// <seealso cref="cachedTransform" />
/// <seealso cref="TipsPosition.tipsPosition" />
/// <seealso cref="TipsPosition.tipsSector" />
/// <seealso cref="TipsPosition.arrowPosition" />
/// <seealso cref="TipsController._ShowTips" />
public class TipsLayoutController : MonoBehaviour
{
    public TipsPosition[] baseTipsPositions;

    protected TipsPosition[] _tipsPositions;
    protected Dictionary<TipsSector, TipsPosition> _cachedTipsPositions;

    private Transform _cachedTransform;

    public Transform cachedTransform
    {
        get
        {
			if (this._cachedTransform == null)
			{
				this._cachedTransform = base.transform;
			}

            return this._cachedTransform;
        }
    }

    /// <summary>
    /// Euler angles per sector; unknown sectors get no rotation.
    /// </summary>
    public static Vector3 ArrowRotation(TipsSector side)
    {
        Vector3 v = Vector3.zero;

        switch (side)
        {
            case TipsSector.BottomLeft:
                v = Vector3.zero;
                break;
            case TipsSector.BottomRight:
                v = new Vector3(0f, -180f, 0f);
                break;
            case TipsSector.LeftBottom:
                v = new Vector3(0, -180f, 90f);
                break;
            case TipsSector.LeftTop:
                v = new Vector3(180f, -180f, 90f);
                break;
            case TipsSector.RightBottom:
                v = new Vector3(0f, 0f, 90f);
                break;
            case TipsSector.RightTop:
                v = new Vector3(180f, 0f, 90f);
                break;
            case TipsSector.TopLeft:
                v = new Vector3(180f, 0f, 0f);
                break;
            case TipsSector.TopRight:
                v = new Vector3(180f, -180f, 0f);
                break;
        }

        return v;
    }

    /// <summary>
    /// Arrow local position on the edge of a width by height background for the given sector, with
    /// the arrow pushed half its smaller side outward.
    /// </summary>
    public static Vector3 ArrowPosition(TipsSector side, UISprite arrow, float width, float height)
    {
        float scaleX = arrow.transform.localScale.x;
        float scaleY = arrow.transform.localScale.y;

        float empX = 7f;
        float empY = 7f;

        float halfArrowSize = Mathf.Min(scaleY, scaleX) / 2f;

        // Distance of the arrow from the tip corner along the edge.
        float arrowDX = 30f;
        float arrowDY = 30f;

        // The margin on the short axis is half the side difference; e.g. scale 20 by 10 gives empY
        // 5 while empX stays 7.
        if (scaleX > scaleY)
        {
            empY = (scaleX - scaleY) / 2f;
        }
        else
        {
            empX = (scaleY - scaleX) / 2f;
        }

        Vector3 arrowPos = Vector3.zero;

        switch (side)
        {
            case TipsSector.BottomLeft:
                arrowPos = new Vector3(-width / 2 + empX + arrowDX, -height / 2 + empY - halfArrowSize, arrow.transform.localPosition.z);
                break;
            case TipsSector.BottomRight:
                arrowPos = new Vector3(width / 2 - empX - arrowDX, -height / 2 + empY - halfArrowSize, arrow.transform.localPosition.z);

                break;

            case TipsSector.LeftBottom:
                arrowPos = new Vector3(-width / 2 + empX - halfArrowSize, -height / 2 + empY + arrowDY, arrow.transform.localPosition.z);

                break;
            case TipsSector.LeftTop:
                arrowPos = new Vector3(-width / 2 + empX - halfArrowSize, +height / 2 - empY - arrowDY, arrow.transform.localPosition.z);

                break;
            case TipsSector.RightBottom:
                arrowPos = new Vector3(width / 2 - empX + halfArrowSize, -height / 2 + empY + arrowDY, arrow.transform.localPosition.z);

                break;
            case TipsSector.RightTop:
                arrowPos = new Vector3(width / 2 - empX + halfArrowSize, height / 2 - empY - arrowDY, arrow.transform.localPosition.z);

                break;
            case TipsSector.TopLeft:
                arrowPos = new Vector3(-width / 2 + empX + arrowDX, height / 2 - empY + halfArrowSize, arrow.transform.localPosition.z);

                break;
            case TipsSector.TopRight:
                arrowPos = new Vector3(width / 2 - empX - arrowDX, height / 2 - empY + halfArrowSize, arrow.transform.localPosition.z);

                break;
        }

        return arrowPos;
    }


    /// <summary>
    /// Register dims of tips for each dispatcher `Vector(TipsPosition)` and call `_TipsPosition` for calculate it  
    /// call from `TipsController`<see cref="_ShowTips" />
    /// </summary>
    /// <seealso cref="cachedTransform" />
    /// <seealso cref="TipsPosition" />
    /// <seealso cref="baseTipsPosition" />
    /// <seealso cref="CalculatePosition(GOTips)" />
    /// <seealso cref="baseTipsPositions" />
    /// <seealso cref="_TipsPosition" />
    /// <seealso cref="_cachedTipsPositions" />
    public virtual TipsPosition CalculatePosition(GOTips tips)
    {
        // Background size is taken from its local scale and rounded to whole units.
        int tipsWidth = Convert.ToInt32(tips.spriteBackground.transform.localScale.x);
        int tipsHeight = Convert.ToInt32(tips.spriteBackground.transform.localScale.y);
        Vector3 tipsBackPos = tips.spriteBackground.transform.localPosition;
        // Fit test uses a fixed 1024 by 768 view centred on the origin, not the actual screen
        // size.
        float widthViewport = 1024f;
        float heightViewport = 768f;

        TipsPosition result = this._TipsPosition(cachedTransform.position, tipsBackPos, tipsWidth, tipsHeight, widthViewport, heightViewport, 0, 0);

        if (result != null)
        {
            tips.tipsSector = result.tipsSector;
        }

        return result;
    }

    protected TipsPosition _TipsPosition(Vector3 goWorldPosition, Vector3 tipsBackPos, Int32 w, Int32 h, float widthViewport, float heightViewport, float cxViewport, float cyViewport)
    {
        TipsPosition result = null;

        //if outpositions
        Rect viewRect = new Rect(-widthViewport / 2, -heightViewport / 2, widthViewport, heightViewport);

        // Subclasses may fill _tipsPositions; otherwise the serialized base list is used.
        if (_tipsPositions == null || _tipsPositions.Length == 0)
        {
            _tipsPositions = baseTipsPositions;
        }

        // If no position fits, the first one is returned; with an empty list the result is null.
        if (_tipsPositions.Length > 0)
        {
            result = _tipsPositions[0];
        }

        // The first candidate whose four background corners all lie in the view wins, so list
        // order sets preference.
        foreach (TipsPosition tipPosition in _tipsPositions)
        {
            Vector3 resultPosition = goWorldPosition + tipsBackPos + tipPosition.tipsPosition;
            Vector2 point1;
            // w / 2 is integer division, so odd sizes lose half a unit, e.g. 301 gives 150.
            point1.x = resultPosition.x + w / 2;
            point1.y = resultPosition.y + h / 2;

            // is not point1 in the viewport
            if (!viewRect.Contains(point1))
            {
                continue;
            }

            Vector2 point2;
            point2.x = resultPosition.x + w / 2;
            point2.y = resultPosition.y - h / 2;

            // is not point2 in the viewport
            if (!viewRect.Contains(point2))
            {
                continue;
            }

            Vector2 point3;
            point3.x = resultPosition.x - w / 2;
            point3.y = resultPosition.y - h / 2;

            // is not point 3 in the viewport
            if (!viewRect.Contains(point3))
            {
                continue;
            }

            Vector2 point4;
            point4.x = resultPosition.x - w / 2;
            point4.y = resultPosition.y + h / 2;

            // is not point4 in the viewport
            if (!viewRect.Contains(point4))
            {
                continue;
            }

            result = tipPosition;
            break;
        }

        return result;
    }

    /// <summary>
    /// Sign flips that mirror the arrow sprite toward the sector; unknown sectors are not flipped.
    /// </summary>
    public static Vector3 ArrowScale(TipsSector sector)
    {
        switch (sector)
        {
            case TipsSector.TopRight:
                return Vector3.one;
            case TipsSector.BottomRight:
                return new Vector3(1f, -1f, 1f);
            case TipsSector.BottomLeft:
                return new Vector3(-1f, -1f, 1f);
            case TipsSector.TopLeft:
                return new Vector3(-1f, 1f, 1f);
            case TipsSector.RightTop:
                return new Vector3(-1f, 1f, 1f);
            case TipsSector.RightBottom:
                return Vector3.one;
            case TipsSector.LeftBottom:
                return new Vector3(1f, -1f, 1f);
            case TipsSector.LeftTop:
                return new Vector3(-1f, -1f, 1f);
            default:
                return Vector3.one;
        }
    }
}
