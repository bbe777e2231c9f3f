/*
 * Turns a click on the profile list into a row number, selects that row and sends its name through
 * the name check.
 */
using UnityEngine;

public class profileSelector : MonoBehaviour
{
	public Collider collider;
	public ExtendedUITextList textList;
	public UILabel name;
	public profileNameChangeProcessor profileNameChangeProcessor;
	
	// Use this for initialization
	void Start ()
	{
		
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}
	
	void OnClick ()
	{
		int index;
		
		// Distance from the collider's top edge, divided by its height and multiplied by five
		// rows: centre 0, half-height 1 and a hit at 0.5 give 1.25, which is row 1.
		index = (int)(((collider.bounds.center.y - UICamera.lastHit.point.y) + collider.bounds.extents.y) * 5 / (collider.bounds.extents.y * 2));
		textList.setSelectedIndex(index);
		string itemName = textList.getItem(index);
		name.text = itemName;
		profileNameChangeProcessor.process(itemName);
	}
}
