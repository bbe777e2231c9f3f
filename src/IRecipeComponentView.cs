/*
 * Recipe component view that receives its current and target counts.
 */
using UnityEngine;

public interface IRecipeComponentView {
    void UpdateStatistic(int currentCount, int targetCount);
}
