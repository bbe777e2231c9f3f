/*
 * When the state in onPlantState activates, looks up SharedData on the parent transform and sets
 * isLampInstalled and lampScale. When that state's flow finishes, it clears isLampInstalled and
 * destroys this object; events from other controlled states are ignored.
 */
using UnityEngine;
using Service;
public class LampStateController : StateController
{
    public AbstractState onPlantState;
    public float lampScale;
    protected override void StateActivateHandler(AbstractState state)
	{
        if(onPlantState != state)
        {
            return;
        }
        _sharedData = cachedTransform.parent.GetComponent<SharedData>();
        if (_sharedData != null)
        {
            _sharedData.isLampInstalled = true;
            _sharedData.lampScale = lampScale;
        }
    }

    protected override void StateflowFinishedHandler(AbstractState state)
    {
        if(onPlantState != state)
        {
            return;
        }
        if(_sharedData != null)
		{
            _sharedData.isLampInstalled = false;
        }
        Destroy(gameObject);
	}
}
