using UnityEngine;

public class SpammerOKButton : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	/// <summary>
	/// Quits the application; a Spammer in the scene then opens its link.
	/// </summary>
	void OnClick ()
	{
		Application.Quit();
	}
}
