/*
 * Clicking shows the linked message box by activating it with NGUITools.
 */
using UnityEngine;

public class ProfilesDeleteButton : MonoBehaviour
{
	public GameObject messageBox;

	public GameObject panel;

	private void Start()
	{
	}

	private void Update()
	{
	}

	private void OnClick()
	{
		NGUITools.SetActive(messageBox, true);
	}
}
