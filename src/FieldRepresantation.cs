using UnityEngine;

public class FieldRepresantation : MonoBehaviour
{
	/// <summary>
	/// This is an inspector-set list of field items; nothing in this class reads it.
	/// </summary>
	public FieldItem[] fieldRepresentation;
	// Use this for initialization
	void Start ()
	{
		
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}
}
