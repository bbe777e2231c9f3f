using UnityEngine;

public class Tester : MonoBehaviour
{
	public GameObject panel;
	// Use this for initialization
	void Start ()
	{
		
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}
	
	/// <summary>
	/// Each click adds another panel instance under panel.
	/// </summary>
	void OnClick()
	{
		Spammer.showSpammerPanel(panel);
	}
}
