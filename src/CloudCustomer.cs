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
}
