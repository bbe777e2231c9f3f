/*
 * Roof achievement that counts only Roof events matching the Mexican roof value.
 */
using UnityEngine;
using Service;

class MexicanRoofAchievQuest : RoofAchievQuest {
	public MexicanRoofAchievQuest(int uid, QuestDescriptorData data, QuestCustomerTypes customerType)
		: base(uid, data, customerType)
	{
		currentRoof = RoofTypes.Mexican;
	}
}
