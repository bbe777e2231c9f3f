/*
 * Holds per-level settings such as time limits, star goal and start money. On Awake it registers
 * itself as the game service's roof manager and spawns two quest prefabs from Resources under
 * itself.
 */
using UnityEngine;

public class RoofManager : MonoBehaviour
{
    public float relativeGoldTimeInSeconds = 0;
    public float relativeSilverTimeInSeconds = 0;
    public float relativeEstimateTimeInSeconds = 0;

    public int starsToCompleteRoof = 10;
    public string roofName = "roofTitle";
    public string roofDescription = "roofDescription";
    public float levelTimeInSeconds = 600;
    public float timeScaleBonus = 10;
    public float startMoney = 15;

    void Awake()
    {
        Service.GameService.instance.roofManager = this;
        LoadCommonQuests();
    }

    private void LoadCommonQuests()
    {
        // Each prefab is loaded by name from a Resources folder, parented to this object and
        // placed at its local origin. The cast throws if the asset is not a GameObject.
        GameObject commonTutorialQuests = (GameObject)Instantiate(Resources.Load("AchievementQuest"));
        commonTutorialQuests.transform.parent = transform;
        commonTutorialQuests.transform.localPosition = new Vector3(0, 0, 0);

        commonTutorialQuests = (GameObject)Instantiate(Resources.Load("CommonTutorialQuests"));
        commonTutorialQuests.transform.parent = transform;
        commonTutorialQuests.transform.localPosition = new Vector3(0, 0, 0);
    }
}
