/*
 * Component for a profile select button; Start and Update do nothing.
 */
using UnityEngine;

public class ProfilesSelectButton : MonoBehaviour
{
	private void Start()
	{
	}

	private void Update()
	{
	}
}
