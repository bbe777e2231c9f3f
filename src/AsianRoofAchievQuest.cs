/*
 * Roof achievement quest that sets the inherited currentRoof to RoofTypes.Asian on construction.
 */
using UnityEngine;

internal class AsianRoofAchievQuest : RoofAchievQuest {

    public AsianRoofAchievQuest(int uid, QuestDescriptorData data, QuestCustomerTypes customerType): base(uid, data, customerType) {
        currentRoof = RoofTypes.Asian;
    }
}
