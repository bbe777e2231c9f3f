/*
 * Tracks play, pause and stop state as flags plus a stored animation index, and leaves real
 * playback to subclasses through `_PlayAnimationByIndex`. Every string `PlayAnimation` overload
 * funnels into the (name, loop, speed) one. That overload sets the flags and replays the stored
 * index, while the angle overload snaps to a multiple of 45 and passes that number as the name.
 * The three fields are written to and read from a `MementoComponent` on scene save and load, and
 * `Update` pauses playback whenever updates are not allowed.
 */
using UnityEngine;
using Service;

public class AnimationController : BaseBehaviour
{
    // Memento Component Fields
    private const string BOOL_WAS_PAUSED = "_wasPaused";
    private const string BOOL_IS_PLAYING = "_isPlaying";
    private const string INT32_ANIMATION_INDEX = "_animationIndex";

    // Memento Component Fields

    protected bool _wasPaused = false;
    protected bool _isPlaying = false;
    protected int _animationIndex = 0; //var to restore animation getting index with this var

    public override bool wasPaused
    {
        get
        {
            return _wasPaused;
        }
    }

    public override bool HasAnimation(string name)
    {
        // This level holds no clips, so it reports none; `TK2DAnimationController` and
        // `UnityAnimationController` override it.
        return false;
    }

    public override void PlayAnimation()
    {
        _isPlaying = true;
        _wasPaused = false;
    }

    public override float PlayAnimation(string name, string previousName, bool loop, float speed = 1, float duration = -1, int repeat = 1, bool forcePlay = false)
    {
        return PlayAnimation(name, loop, speed);
    }

    public override float PlayAnimation(string name, string previousName, bool loop, float duration, int repeat)
    {
        return PlayAnimation(name, loop, 1);
    }

    public override float PlayAnimation(string name, bool loop, float speed)
    {
        _wasPaused = false;
        _isPlaying = true;

        _PlayAnimationByIndex(_animationIndex);

        return -1;
    }

    public override void PlayAnimation(int angle, bool loop, float speed)
    {
        // Integer division floors, so 100 gives segment 2 with neighbours 90 and 135 and stays at
        // 90, while 120 is nearer 135 and becomes segment 3; 350 becomes 360, not 0.
        int segment = angle / 45;
        int leftAngle = segment * 45;
        int rightAngle = leftAngle + 45;

        if (System.Math.Abs(angle - leftAngle) > System.Math.Abs(angle - rightAngle))
        {
            ++segment;
        }

        PlayAnimation((segment * 45).ToString(), loop, speed);
    }

    public override void StopAnimation()
    {
        _wasPaused = false;
        _isPlaying = false;
    }

    public override void PauseAnimation()
    {
        // Pausing only works from the playing state, so pausing while stopped leaves `_wasPaused`
        // false and a later `UnpauseAnimation` does nothing.
        if (_isPlaying)
        {
            _wasPaused = true;
            _isPlaying = false;
        }
    }

    public override void UnpauseAnimation()
    {
        if (_wasPaused)
        {
            _wasPaused = false;
            _isPlaying = true;
        }
    }

    protected virtual void _PlayAnimationByIndex(int index)
    {}

    protected override void _OnLoadScene(MementoComponent mementoComponent)
    {
        base._OnLoadScene(mementoComponent);
        _wasPaused = mementoComponent.GetFieldValue<bool>(AnimationController.BOOL_WAS_PAUSED);
        _isPlaying = mementoComponent.GetFieldValue<bool>(AnimationController.BOOL_IS_PLAYING);
        _animationIndex = mementoComponent.GetFieldValue<int>(AnimationController.INT32_ANIMATION_INDEX);
    }

    protected override void _OnSaveScene(MementoComponent mementoComponent)
    {
        base._OnSaveScene(mementoComponent);
        mementoComponent.AddField(AnimationController.BOOL_WAS_PAUSED, _wasPaused);
        mementoComponent.AddField(AnimationController.BOOL_IS_PLAYING, _isPlaying);
        mementoComponent.AddField(AnimationController.INT32_ANIMATION_INDEX, _animationIndex);
    }

    protected override void Update()
    {
        base.Update();
        // Runs every frame while updates are blocked; after the first call `_isPlaying` is false
        // and `PauseAnimation` changes nothing.
        if (isAllowedUpdate == false)
        {
            PauseAnimation();
        }
    }
}
