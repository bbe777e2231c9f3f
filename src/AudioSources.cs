/*
 * Pauses the action and event sources and later resumes them, with two flags recording which
 * sources were actually playing, so Unpause restarts only those; the music source is left alone by
 * both methods.
 */
using System;
using UnityEngine;

[Serializable]
public class AudioSources
{
    public AudioSource srcActions;
    public AudioSource srcGameMusic;
    public AudioSource srcEvents;

    /// <summary>
    /// Set only when Pause stops a playing source and cleared by Unpause, so calling Unpause twice
    /// or without a prior Pause does nothing.
    /// </summary>
    public bool _pausedSrcActions;
    public bool _pausedSrcEvents;

    public void Pause()
    {
        if (srcActions != null && srcActions.isPlaying)
        {
            if (srcActions != null)
            {
                srcActions.Pause();
            }
            _pausedSrcActions = true;
        }

        if (srcEvents != null && srcEvents.isPlaying)
        {
            if (srcEvents != null)
            {
                srcEvents.Pause();
            }
            _pausedSrcEvents = true;
        }
    }

    public void Unpause()
    {
        if (_pausedSrcActions)
        {
            if (srcActions != null)
            {
                srcActions.Play();
            }
            _pausedSrcActions = false;
        }

        if (_pausedSrcEvents)
        {
            if (srcEvents != null)
            {
                srcEvents.Play();
            }
            _pausedSrcEvents = false;
        }
    }
}
