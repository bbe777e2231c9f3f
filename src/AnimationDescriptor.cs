/*
 * Serializable record pairing an `AvailableAction` and target `Lot` with the animation to play,
 * its looping, and the walk animation and speed; the copy constructor builds new action and lot
 * objects through their own copy constructors.
 */
using UnityEngine;
using System;

[Serializable]
public class AnimationDescriptor
{
    public string name = string.Empty;
    public AvailableAction action;
    public string animationName;
    public bool loop;
    public string walkAnimation;
    public float walkAnimationSpeed = 1;
    public bool specifyTarget = true;
    public Lot lot;

    public AnimationDescriptor()
    {}

    public AnimationDescriptor(AnimationDescriptor descriptor)
    {
        name = descriptor.name;
        action = new AvailableAction(descriptor.action);
        animationName = descriptor.animationName;
        loop = descriptor.loop;
        walkAnimation = descriptor.walkAnimation;
        walkAnimationSpeed = descriptor.walkAnimationSpeed;
        specifyTarget = descriptor.specifyTarget;
        lot = new Lot(descriptor.lot);
    }
}
