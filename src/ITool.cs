/*
 * Tool data: capacity, filled amount, level and repeat, an upgrade descriptor and a slider-update
 * callback.
 */
using UnityEngine;

public interface ITool
{
    Tool.UpdateSliderDataHandler onUpdateSliderData { get; set; }

    int capacity { get; set; }
    int filled { get; set; }
    int level { get; set; }
    int repeat { get; set; }
    Service.UpgradeDescriptor_ upgradeDescriptor { get; }
}
