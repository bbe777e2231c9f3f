/*
 * Walks the character to a stored world position. Init picks a walk animation from the shared
 * animation switcher. With a current descriptor it uses that descriptor's walk animation and sets
 * running off; with none it uses the base walk animation and sets running on. Init then announces
 * the target to the task controller. Abort announces an aborted movement before the base abort.
 */
using System.Runtime.Serialization;
using UnityEngine;
using Service;

public class TaskMoveTo: ActionTask
{
    private const string VECTOR3_TARGET = "_target";
    
    protected Vector3 _target;

    public TaskMoveTo(TaskController taskController, Vector3 target) : base(taskController, TaskTypes.MoveTo)
    {
        _target = target;
    }
    
    public TaskMoveTo(SerializationInfo info, StreamingContext context) : base (info, context)
    {
        // Reads the float array that GetObjectData wrote under the same key and converts it back
        // to a Vector3.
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
        // The animation step is skipped when there is no shared data or no switcher, but the
        // target is announced either way.
        if (null != taskController.sharedData && null != taskController.sharedData.animationSwitcher)
        {
            if (taskController.sharedData.animationSwitcher.current != null)
            {
                taskController.running = false;
                taskController.PlayAnimation(taskController.sharedData.animationSwitcher.current.walkAnimation, true, taskController.sharedData.animationSwitcher.current.walkAnimationSpeed);
            }
            else
            {
                taskController.running = true;
                taskController.PlayAnimation(taskController.sharedData.animationSwitcher.baseWalkAnimation, true, taskController.sharedData.animationSwitcher.baseWalkAnimationSpeed);
            }
        }
        taskController.FireTargetChanged(_target, "TaskMoveTo.OnTargetChanged");
    }

    public override bool Abort ()
    {
        taskController.FireAbortMovement("TaskMoveTo.OnAbortMovement");
        
        return base.Abort();
    }
    public override void ActivateIcon(Vector3 position)
    {
        base.ActivateIcon(position);
        taskController.ActivateIconCheck(position);
    }
    
    public override void DeactivateIcon()
    {
        // Deactivation reaches the base and the controller's check icon only when the icon was
        // activated.
        if( _iconActivated )
        {
            base.DeactivateIcon();
            taskController.DeactivateIconCheck();
        }
    }

    public override void GetObjectData(SerializationInfo info, StreamingContext context)
    {
        base.GetObjectData(info, context);
        info.AddValue(VECTOR3_TARGET, _target.ToArray());
    }

}
