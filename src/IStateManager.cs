/*
 * State lifecycle: before, apply and after hooks around an AvailableAction, a break of the before
 * hook, updates and deactivation.
 */
using UnityEngine;

public interface IStateManager {
    void Activate();
    void BeforeApply(AvailableAction action, float duration);
    void BreakBeforeApply(AvailableAction action, float duration);
    bool ApplyAction(AvailableAction action);
    void AfterApply(AvailableAction action, float duration);
    void UpdateState();
    void AfterUpdate();
    void Deactivate(bool force);
}
