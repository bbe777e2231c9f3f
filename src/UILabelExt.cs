/*
 * Stores effect width in its own serialized field and flags the label as changed only when the
 * value differs.
 */
using UnityEngine;
using System;

[Serializable]
public class UILabelExt : UILabel 
{
	[SerializeField, HideInInspector] float _effectWidth = 1f;
	
	public override float effectWidth
	{
		get
		{
			return _effectWidth;
		}
		set
		{
			if( _effectWidth != value ) 
			{
				_effectWidth = value;
				hasChanged = true;
			}
		}
	}
}
