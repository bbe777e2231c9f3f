/*
 * Holds the label that displays a warning's text.
 */
using UnityEngine;

public class WarnMessage : MonoBehaviour 
{
	public UILabel labelMessage;
}
