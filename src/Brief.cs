using System;

#if UNITY_EDITOR
using UnityEditor;
using UnityEngine;
#else
using UnityEngine;
#endif

[Serializable]
public class Brief
{
    public BriefDescriptor _bd;

    public bool queueMode { get { return _bd.queueMode; } }
    public bool playSound { get { return _bd.playSound; } }
    public SoundTypes briefSoundType { get { return _bd.briefSoundType; } }
    public LevelTypes openWithLevel { get { return _bd.openWithLevel; } }

    public Brief(BriefDescriptor bd)
    {
        _bd = bd;
    }

    public void Setup()
    {
        switch (_bd.time)
        {
            case TimelineTypes.OnDiaryCloseAtStart: Service.GameService.instance.gameProgress.eventDispatcher[UITypes.Diary] += DiaryOpenHandler; break;
            case TimelineTypes.OnStatisticCloseAtFinish: NGUIStatisticLevelController.OnOkPressedEvent += StatsClosedTimeToBrief; break;
        }
    }
    public static string TypeToPrefabName(BriefTypes type)
    {
        switch (type)
        {
            case BriefTypes.Lift: return "brief.lift.prefab";
            case BriefTypes.Neighbour: return "brief.neighbour.prefab";
            case BriefTypes.CompleteTutorial: return "brief.complete.tutorial.prefab";
            case BriefTypes.Complete2Roof: return "brief.complete.2.roof.prefab";
            case BriefTypes.Start3Roof: return "brief.start.3.roof.prefab";
            case BriefTypes.Complete3Roof: return "brief.complete.3.roof.prefab";
            case BriefTypes.Start4Roof: return "brief.start.4.roof.prefab";
            case BriefTypes.Complete4Roof: return "brief.complete.4.roof.prefab";
            case BriefTypes.Start5Roof: return "brief.start.5.roof.prefab";
            case BriefTypes.Complete5Roof: return "brief.complete.5.roof.prefab";
            case BriefTypes.Start6Roof: return "brief.start.6.roof.prefab";
            case BriefTypes.Complete6Roof: return "brief.complete.6.roof.prefab";
            case BriefTypes.Soil: return "brief.soil.prefab";
			case BriefTypes.Factory: return "brief.start.1.roof.6.level.prefab";
        }

        return string.Empty;
    }

    private void DiaryOpenHandler(UITypes uiType, bool isOpened, bool isShown)
    {
        if (uiType != UITypes.Diary) return;
        if (isOpened) return;

        Service.GameService.instance.gameProgress.eventDispatcher[UITypes.Diary] -= DiaryOpenHandler;
        Service.GameService.instance.gameWorkflow.PlayBrief(this);
    }

    private void StatisticOpenHandler(UITypes uiType, bool isOpened, bool isShown)
    {
        if (uiType != UITypes.Statistic) return;
        if (isOpened) return;

        Service.GameService.instance.gameProgress.eventDispatcher[UITypes.Statistic] -= StatisticOpenHandler;
        Service.GameService.instance.gameWorkflow.PlayBrief(this);
    }

    public void StatsClosedTimeToBrief()
    {
        NGUIStatisticLevelController.OnOkPressedEvent -= StatsClosedTimeToBrief;

        Service.GameService.instance.gameWorkflow.PlayBrief(this);
    }
}
