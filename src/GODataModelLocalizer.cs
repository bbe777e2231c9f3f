/*
 * Exports the texts of the GODataModel found in Awake, or an empty list when the object has none.
 */
using UnityEngine;
using System.Collections.Generic;

public class GODataModelLocalizer : BaseLocalizer
{

	private GODataModel _model;

	public override List<string> texts
	{
		get
		{
			if (_model != null)
			{
				return _model.texts;
			}
			return base.texts;
		}
	}

	private void Awake()
	{
		_model = GetComponent<GODataModel>();
	}
}
