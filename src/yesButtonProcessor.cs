using UnityEngine;
using Service;

public class yesButtonProcessor : MonoBehaviour
{
	public GameObject messageBox;
	public UILabel profileNameContainer;
	public LoadProfilesList loadProfilesList;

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
		NGUITools.SetActive(messageBox, false);
		// Deletes the profile named by the label, after the confirmation box closes.
		ProfileService.instance.DeleteProfile(profileNameContainer.text);
		loadProfilesList.init();
	}
}
