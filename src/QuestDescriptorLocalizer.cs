/*
 * Exports the quest's description, short description, title and short title in that order, with no
 * filtering. Without a QuestDescriptor found in Awake it exports an empty list.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class QuestDescriptorLocalizer : BaseLocalizer
{
	private QuestDescriptor _questDescriptor;

	public override List<string> texts
	{
		get
		{
			if (_questDescriptor != null)
			{
				return new List<string>(new [] 
				{ 
					_questDescriptor.description,
					_questDescriptor.shortDescription,
					_questDescriptor.title,
					_questDescriptor.shortTitle
				});
			}
			return base.texts;
		}
	}

	private void Awake()
	{
		_questDescriptor = GetComponent<QuestDescriptor>();
	}
}
