/*
 * Puts the "ShaderForBrightness" shader from Resources on this renderer's material and sets its
 * _Brightness to 0.7.
 */
using UnityEngine;

class SetBrightnessShader : MonoBehaviour
{
	void Awake(){
		renderer.material.shader = Resources.Load ("ShaderForBrightness") as Shader;
		renderer.material.SetFloat ("_Brightness",0.7f);
	}
}
