using UnityEngine;

public class awards_scroll : MonoBehaviour
{
	public UIDraggableCamera draggableCamera;
	public float delta;
	
	// Use this for initialization
	void Start ()
	{
		
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}
	
	/// <summary>
	/// Each click scrolls the camera by the fixed delta set in the inspector.
	/// </summary>
	void OnClick ()
	{
		draggableCamera.Scroll(delta);
	}
}
