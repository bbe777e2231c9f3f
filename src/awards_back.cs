using UnityEngine;

public class awards_back : MonoBehaviour
{
	// Use this for initialization
	void Start ()
	{
		
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}
	
	/// <summary>
	/// This only logs; the click has no other effect here.
	/// </summary>
	void OnClick ()
	{
		Debug.Log("Back is pressed!");
	}
}
