using UnityEngine;

/// <summary>
/// Holds a tip's background, icon, title and description widgets, plus shared data that other code
/// can assign.
/// </summary>
public class Tips : MonoBehaviour {
	public UISlicedSprite background;
	public tk2dSprite icon;
	public UILabel title,description;
	
	public SharedData sharedData {get;set;}
}
