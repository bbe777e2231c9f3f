using UnityEngine;


public class WidgetAlpha : MonoBehaviour 
{
	public UIWidget widget;
	public float alpha = 1f;

	// Update is called once per frame
	void Update () 
	{
		// Written every frame, so alpha set on the widget elsewhere is overwritten by this field.
		widget.alpha = alpha;
	}
}
