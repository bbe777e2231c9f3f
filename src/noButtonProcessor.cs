using UnityEngine;

public class noButtonProcessor : MonoBehaviour
{
	public GameObject messageBox;
	
	// Use this for initialization
	void Start ()
	{
		
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}
	
	/// <summary>
	/// This only hides the confirmation box, so nothing is deleted.
	/// </summary>
	void OnClick ()
	{
		NGUITools.SetActive(messageBox, false);
	}
}
