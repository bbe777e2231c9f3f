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

	public delegate void ComicsFinishedHandler();

	/// <summary>
	/// The comics pages in reading order; a ComicsCall's fromPage and toPage index them.
	/// </summary>
	public GameObject[] pages;

	private int _currentPage;
	private int _toPage;
	private ComicsFinishedHandler _onFinished;

	/// <summary>
	/// Shows fromPage alone. Each page turns by itself after autoPageTime unless OnNext turns it
	/// first; once past toPage every page is hidden and onFinished runs.
	/// </summary>
	public void ShowComics(int fromPage, int toPage, ComicsFinishedHandler onFinished)
	{
		CancelInvoke("OnNext");
		_currentPage = fromPage;
		_toPage = toPage;
		_onFinished = onFinished;

		for (int i = 0; i < pages.Length; i++)
		{
			pages[i].SetActiveRecursively(i == _currentPage && _currentPage <= _toPage);
		}

		if (_currentPage > _toPage)
		{
			if (_onFinished != null)
			{
				_onFinished();
			}
			return;
		}

		Invoke("OnNext", autoPageTime);
	}

	void OnNext()
	{
		// Moves one page forward and shows from there to the stored end page with the same finish
		// callback.
		ShowComics(++_currentPage, _toPage, _onFinished);
	}
}
