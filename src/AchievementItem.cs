/*
 * Marks an achievement slot as won or not, and takes its number from its object name.
 */
using UnityEngine;

public class AchievementItem : MonoBehaviour
{
	public int index;
	public GameObject box;
	public GameObject award;
	
	void Awake ()
	{
		// The number is the first two characters, or only the first if those include a dot:
		// "7.Gold" gives 7, "12.Big" gives 12.
		string name = this.name.Substring (0, 2);
		if (name.Contains (".")) {
			name = name.Substring (0, 1);
		}
		
		index = int.Parse (name);
	}

	public void EnableAward (bool flag)
	{
		box.SetActive (!flag);
		award.SetActive (flag);
	}
}
