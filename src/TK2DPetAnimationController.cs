/*
 * Pet variant of the tk2d controller. For angles 90 to 270 it mirrors the sprite horizontally and
 * remaps the angle before the base eight-way snapping. It also prepends the Pet's
 * `animationPrefix` to clip names ahead of the base prefix.
 */
using UnityEngine;
using Service;

public class TK2DPetAnimationController : TK2DAnimationController
{
    Pet _pet;

    public override void PlayAnimation(int angle, bool loop, float speed)
    {
        Vector3 scl = _sprite.transform.localScale;
        scl.x = Mathf.Abs (scl.x);
        if(angle >= 90 && angle <= 270)
        {
            scl.x = -scl.x;
        }
        //translate pet angles
        if(angle <= 90)
        {
            angle += 90;
        }else if(angle <= 270)
        {
            angle = 270 - angle;
        }else if (angle <= 360)
        {
            angle -= 270;
        }
        _sprite.transform.localScale = scl;
        base.PlayAnimation (angle , loop, speed);
    }

    public override void PauseAnimation()
    {
        base.PauseAnimation();
    }

    public override void StopAnimation()
    {
        base.StopAnimation();
    }

    public override float PlayAnimation(string name, bool loop, float speed)
    {
        name = _pet.animationPrefix + name;

        return base.PlayAnimation(name, loop, speed);
    }

    protected override void _Awake()
    {
        base._Awake();
        _pet = GetComponent<Pet>();
    }

    public override void LinkStageInit()
    {
        base.LinkStageInit();
        _pet = GetComponent<Pet>();
    }

}
