using UnityEngine;
using System.Linq;
using System.Collections.Generic;
/// <summary>
/// Timing bounds are in seconds, and speed is picked with Random.Range between minSpeed and
/// maxSpeed.
/// </summary>
[System.Serializable]
public class CloudCustomerModel
{
    public float _minCloudIntervalInSeconds = 10;
    public float _maxCloudIntervalInSeconds = 40;
    public float minSpeed = 1;
    public float maxSpeed = 5;
}

public partial class CloudCustomer : BaseBehaviour 
{
    public GameObject[] goClouds;
    public CloudCustomerModel _model;
    bool[] _status = null;
    List<int> _freeClouds = null;

    public void StartCloud()
    {
        // Throws if no cloud is free; _freeClouds is filled in Awake, so this cannot run before
        // it.
        int index = _freeClouds[Random.Range(0, _freeClouds.Count)];
        float speed = Random.Range(_model.minSpeed, _model.maxSpeed);
        StartCloudAnimation(goClouds[index], _status, index, speed, 0);
    }

    protected override void Awake()
    {
        base.Awake();
        _status = new bool[goClouds.Length];
        _freeClouds = Enumerable.Range(0, goClouds.Length).ToList();
    }

    protected override void _Start()
    {
        base._Start();
        // One cloud starts now and a second after 5 s; each finished cloud then starts the next.
        StartNextCloud();
        Invoke("StartNextCloud", 5f);
    }

    private void FinishAnimation(int index)
    {
        StartNextCloud();
    }

    /// <summary>
    /// Starts a free cloud now; with every cloud on its way it does nothing, and the next finished
    /// cloud starts one instead.
    /// </summary>
    private void StartNextCloud()
    {
        if (_freeClouds.Count > 0)
        {
            StartCloud();
        }
    }

    /// <summary>
    /// The cloud is busy from now until its clip has played at the given speed from startTime and
    /// a random interval from the model has passed; then it is free again and FinishAnimation runs.
    /// </summary>
    private void StartCloudAnimation(GameObject goCloud, bool[] status, int index, float speed, int startTime)
    {
        status[index] = true;
        _freeClouds.Remove(index);
        StartCoroutine(_CloudAnimation(goCloud, status, index, speed, startTime));
    }

    private System.Collections.IEnumerator _CloudAnimation(GameObject goCloud, bool[] status, int index, float speed, int startTime)
    {
        AnimationState state = goCloud.animation[goCloud.animation.clip.name];
        state.speed = speed;
        state.time = startTime;
        goCloud.animation.Play();
        yield return new WaitForSeconds((state.length - startTime) / speed);
        yield return new WaitForSeconds(Random.Range(_model._minCloudIntervalInSeconds, _model._maxCloudIntervalInSeconds));

        status[index] = false;
        _freeClouds.Add(index);
        FinishAnimation(index);
    }
}
