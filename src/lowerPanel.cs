using UnityEngine;

public class lowerPanel : MonoBehaviour {
	/// <summary>
	/// Star counts are set in the inspector; bytes limit each one to 0..255.
	/// </summary>
	public byte[] numberOfStars;
	
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
