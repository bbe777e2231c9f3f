using UnityEngine;


[System.Serializable]
public class ComicsCall
{
	public string name;
	public int fromPage;
	public int toPage;
}

public partial class ComicsManager : MonoBehaviour 
{
	public float autoPageTime = 3f;

	void OnNext()
	{
		// Moves one page forward and shows from there to the stored end page with the same finish
		// callback.
		ShowComics(++_currentPage, _toPage, _onFinished);
	}
}
