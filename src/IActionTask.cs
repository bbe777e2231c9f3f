/*
 * Task contract with lifecycle calls, a per-object Update, a positioned icon and a base place.
 */
using UnityEngine;

public interface IActionTask
{
    void Init();
    void Update(GameObject go);
    void Process();
    bool Abort();
    bool Done();
    void ActivateIcon(Vector3 position);
    void DeactivateIcon();
    Vector3 GetBasePlace();
    void SetBasePlace(Vector3 basePlace);
}
