/*
 * Animation playback by name or by angle, with stop, pause and resume.
 */
using System;

public interface IAnimationController
{
    bool HasAnimation(String name);
    void PlayAnimation();

    /// <summary>
    /// Both long overloads take the name to play and the previous name; duration defaults to -1 and
    /// repeat to 1.
    /// </summary>
    float PlayAnimation(String name, String previousName, bool loop, float duration = -1,
        int repeat = 1);

    float PlayAnimation(String name, String previousName, bool loop, float speed = 1, float duration = -1,
        int repeat = 1, bool forcePlay = false);

    float PlayAnimation(String name, bool loop, float speed = 1);
    /// <summary>
    /// Picks the animation by an integer angle instead of by name.
    /// </summary>
    void PlayAnimation(int angle, bool loop, float speed);
    void StopAnimation();
    void PauseAnimation();
    void UnpauseAnimation();
    bool wasPaused { get; }
}
