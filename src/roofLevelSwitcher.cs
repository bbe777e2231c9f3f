/*
 * Moves the map's active-level card to the x position of this switcher's level.
 */
using UnityEngine;

public class roofLevelSwitcher : MonoBehaviour
{
	public int levelIndex;
	public mapDataContainer dataContainer;
	
	// Use this for initialization
	void Start ()
	{
		// Every switcher puts the card back at x 0 when it starts.
		dataContainer.activeCard.localPosition = new Vector3(0, this.dataContainer.activeCard.localPosition.y, dataContainer.activeCard.localPosition.z);
	}

	void __OnClick ()
	{
		// Levels are 60 units apart, so level index 3 is at x 180; the log shows 1-based numbers.
		dataContainer.activeCard.localPosition = new Vector3(this.levelIndex * 60, this.dataContainer.activeCard.localPosition.y, dataContainer.activeCard.localPosition.z);
		
		Debug.Log("Level " + (levelIndex + 1).ToString() + " has been chosen!");
	}
}
