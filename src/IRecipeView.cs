/*
 * Recipe view with readiness, a slot check, a timer reset and a FactoryProductSlot.
 */
using UnityEngine;

public interface IRecipeView {
    void Ready(bool ready);
    void CheckSlot();
    void ResetTime();
    bool StartWork();
    FactoryProductSlot slot { get; }
    
}
