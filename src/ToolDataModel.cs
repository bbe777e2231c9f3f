/*
 * Offers a tool's name as the tip text and exposes its Tool component, looking the component up in
 * Awake only when none was assigned beforehand.
 */
using System.Collections.Generic;
using UnityEngine;

public class ToolDataModel : GODataModel
{
	public override List<string> texts
	{
		get
		{
			return new List<string>(new string[]
			{
				this.toolName
			});
		}
	}

	private void Awake()
	{
		if (this._tool == null)
		{
			this._tool = base.GetComponent<Tool>();
		}
	}

	public string toolName;

	public Tool _tool;
}
