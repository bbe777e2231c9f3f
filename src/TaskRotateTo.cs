/*
 * Turns the character toward a stored position and completes when the rotation controller reports
 * arrival. Init subscribes OnArrived before announcing the target. OnArrived and Abort each
 * unsubscribe, so the handler is removed however the task ends.
 */
using System.Runtime.Serialization;
using UnityEngine;
using Service;

public class TaskRotateTo: ActionTask
{
    private const string VECTOR3_TARGET = "_target";

    protected Vector3 _target;

    public TaskRotateTo(TaskController taskController, Vector3 target) : base(taskController, TaskTypes.RotateTo)
    {
        _target = target;
    }

    public TaskRotateTo(SerializationInfo info, StreamingContext context) : base(info, context)
    {
        this._target = Vector3Extensions.ToVector3(_target, info.GetValue(VECTOR3_TARGET, typeof(float[])) as float[]);
    }

    public Vector3 target
    {
        get
        {
            return _target;
        }
    }

    public override void Init()
    {
        base.Init();
        taskController._rotationController.onArrived += OnArrived;
        taskController._rotationController.FireTargetChanged(_target, "TaskRotateTo.OnTargetChanged");
    }
    
    public override bool Abort ()
    {
        taskController.AbortRotation();
        // Only Init subscribes, so the handler is removed only when Init has run.
        if (_inited)
            taskController._rotationController.onArrived -= OnArrived;
        return base.Abort();
    }
    
    public override void GetObjectData(SerializationInfo info, StreamingContext context)
    {
        base.GetObjectData(info, context);
        info.AddValue(VECTOR3_TARGET, _target.ToArray());
    }
    
    private void OnArrived()
    {
        // Unsubscribing first keeps a later arrival from completing this task a second time.
        taskController._rotationController.onArrived -= OnArrived;
        FireActionCompleted();
    }

}
