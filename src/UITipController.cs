/*
 * Sets the tip's label text, then asks the bubble menu to resize if one is assigned.
 */
using UnityEngine;

public class UITipController : MonoBehaviour 
{

    [SerializeField]
    private UILabel label;

    [SerializeField]
    private NGUIBubbleMenu bubbleMenu;

    public void SetLabelText(string text)
    {
        label.text = text;
        if(bubbleMenu != null)
        {
            bubbleMenu.Resize();   
        }
    }
}
