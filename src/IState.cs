/*
 * Extends IStateManager with active, paused and done flags, a lock, and force-complete, pause,
 * resume and reset calls.
 */
using UnityEngine;

public interface IState : IStateManager
{
    bool isActive { get; }
    bool isPaused { get; }
    bool isDone { get; }
    bool Locked { get; set; }
    AvailableAction availableAction { get; }
    Transform ownerTransform { get; }

    void ForceComplete();
    void Pause();
    void Resume();
    void Reset();
}
