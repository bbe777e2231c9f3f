/*
 * Roof achievement that counts only Roof events matching the Italian roof value.
 */
using UnityEngine;
using Service;

class ItalianRoofAchievQuest : RoofAchievQuest {
	public ItalianRoofAchievQuest(int uid, QuestDescriptorData data, QuestCustomerTypes customerType)
		: base(uid, data, customerType)
	{
		currentRoof = RoofTypes.Italian;
	}
}
