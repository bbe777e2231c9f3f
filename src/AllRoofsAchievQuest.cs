/*
 * Roof achievement quest that sets the inherited currentRoof to RoofTypes.American_3 on
 * construction.
 */
using UnityEngine;

internal class AllRoofsAchievQuest : RoofAchievQuest {

    public AllRoofsAchievQuest(int uid, QuestDescriptorData data, QuestCustomerTypes customerType) : base(uid, data, customerType) {
        currentRoof = RoofTypes.American_3;
    }
}
