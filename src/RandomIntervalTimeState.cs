/*
 * A timed state whose duration is drawn afresh on each activation, between minDuration and
 * maxDuration; both bounds are saved with the scene.
 */
using Service;
using UnityEngine;

public class RandomIntervalTimeState : TimeState {
    private const string FLOAT_MIN_DURATION = "_minDuration";
    private const string FLOAT_MAX_DURATION = "_maxDuration";

    public float minDuration = 0f;
    public float maxDuration = 10f;

    public override void Activate() {
        // Drawn before the base activation runs; with the defaults it is any float from 0 to 10.
        durationTime = Random.Range(minDuration, maxDuration);
        base.Activate();
    }

    protected override void _OnLoadScene(MementoComponent mementoComponent) {
        base._OnLoadScene(mementoComponent);
        minDuration = mementoComponent.GetFieldValue<float>(FLOAT_MIN_DURATION);
        maxDuration = mementoComponent.GetFieldValue<float>(FLOAT_MAX_DURATION);
    }

    protected override void _OnSaveScene(MementoComponent mementoComponent) {
        base._OnSaveScene(mementoComponent);
        mementoComponent.AddField(FLOAT_MIN_DURATION, minDuration);
        mementoComponent.AddField(FLOAT_MAX_DURATION, maxDuration);
    }

    protected override void _Start() {
        base._Start();
        // Until the first activation, the duration is the maximum.
        durationTime = maxDuration;
    }
}
