/*
 * Every frame while a target is set, cross-fades its legacy animation to "run" when the vertical
 * axis passes 0.1 either way, else to "idle".
 */
using UnityEngine;

public class AnimationFadeTester : MonoBehaviour 
{
	public GameObject		targetObject;
	public MouseDispatcher	inputDispatcher;
	
	void Start () 
	{
	
	}
	
	void Update () 
	{
        if(targetObject == null) return;
		if(Mathf.Abs(Input.GetAxis("Vertical")) > 0.1)
            targetObject.animation.CrossFade("run");
		else
            targetObject.animation.CrossFade("idle");
	}
}
