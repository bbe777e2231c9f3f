using System.Collections.Generic;
using System.Collections;

#if UNITY_EDITOR
using UnityEngine;
using UnityEditor;
#else
using UnityEngine;
#endif

public partial class CartoonManager : MonoBehaviour 
{
	#region Fields
	[SerializeField]
	private List<CartoonStep> _steps;
	private bool _completed;
	private bool _skip;
	private GameObject _go;

	/// <summary>
	/// Set by the exit dialog while it is shown; the running clip stops and resumes where it was.
	/// </summary>
	public bool pause;
	private bool paused;
	private float timeCounter;
	#endregion

	#region Properties
	public List<CartoonStep> steps
	{
		get { return _steps == null ? new List<CartoonStep>() : _steps; }
		set { _steps = value; }
	}

	private bool completed
	{
		get { return _completed; }
		set { _completed = value; }
	}
	#endregion 

	#region Public Methods

	public void OnSkip()
	{
		_skip = true;
	}
	#endregion

	#region inner mechanics

	private IEnumerator _BreakableWait(float time)
	{
		timeCounter = 0;
		while(true)
		{
			yield return null;

			if(pause)
			{
				if(!paused)
				{
					paused = true;
				    _go.animation.Stop();
				}
				continue;
			}

			if(paused)
			{
				paused = false;
				
				// play once without smooth transition
				_go.animation[_go.animation.clip.name].time = timeCounter;
				_go.animation.Play();
			}
			
			timeCounter += Time.deltaTime;
			if(timeCounter >= time || _skip)
				break;
		}
	}
	#endregion

	#region Coroutines

	private void Start()
	{
		StartCoroutine(_PlaySteps());
	}

	/// <summary>
	/// Plays the steps one after another; the cartoon removes itself after the last one, so whoever
	/// loaded it sees it gone.
	/// </summary>
	private IEnumerator _PlaySteps()
	{
		foreach (CartoonStep step in steps)
		{
			yield return StartCoroutine(_DispatchStep(step));
		}
		completed = true;
		Destroy(gameObject);
	}

	/// <summary>
	/// The clip plays out and its last frame stays up for the step's waiting time; OnSkip cuts both
	/// short for this comic only.
	/// </summary>
	private IEnumerator _Cartoon(GameObject go, CartoonStep step)
	{
		_skip = false;
		go.transform.parent = transform;
		go.animation.Play();
		yield return StartCoroutine(_BreakableWait(go.animation.clip.length + step.waitingTimeInSeconds));
		Destroy(go);
	}

	// отдельная корутина для шага
	private IEnumerator _DispatchStep(CartoonStep step)
	{
		string methodName = step.stepType.ToString();
		if(!string.IsNullOrEmpty(methodName))
			yield return StartCoroutine(methodName, step);
	}

	#region Manufacture cartoons

	private IEnumerator Comics_1_1(CartoonStep step)
	{
		_go = Service.ResourcesService.instance.resourceManager.LoadFromResources("comics.1.1") as GameObject;
		yield return StartCoroutine(_Cartoon(_go, step));
	}

	private IEnumerator Comics_1_2(CartoonStep step)
	{
		_go = Service.ResourcesService.instance.resourceManager.LoadFromResources("comics.1.2") as GameObject;
		yield return StartCoroutine(_Cartoon(_go, step));
	}

	private IEnumerator Comics_1_3(CartoonStep step)
	{
		_go = Service.ResourcesService.instance.resourceManager.LoadFromResources("comics.1.3") as GameObject;
		yield return StartCoroutine(_Cartoon(_go, step));
	}

	private IEnumerator Comics_1_4(CartoonStep step)
	{
		_go = Service.ResourcesService.instance.resourceManager.LoadFromResources("comics.1.4") as GameObject;
		yield return StartCoroutine(_Cartoon(_go, step));
	}

	private IEnumerator Comics_1_5(CartoonStep step)
	{
		_go = Service.ResourcesService.instance.resourceManager.LoadFromResources("comics.1.5") as GameObject;
		yield return StartCoroutine(_Cartoon(_go, step));
	}

	private IEnumerator Comics_1_6(CartoonStep step)
	{
		_go = Service.ResourcesService.instance.resourceManager.LoadFromResources("comics.1.6") as GameObject;
		yield return StartCoroutine(_Cartoon(_go, step));
	}

	private IEnumerator Comics_1_7(CartoonStep step)
	{
		_go = Service.ResourcesService.instance.resourceManager.LoadFromResources("comics.1.7") as GameObject;
		yield return StartCoroutine(_Cartoon(_go, step));
	}

	private IEnumerator Comics_2_1(CartoonStep step)
	{
		_go = Service.ResourcesService.instance.resourceManager.LoadFromResources("comics.2.1") as GameObject;
		yield return StartCoroutine(_Cartoon(_go, step));
	}

	private IEnumerator Comics_2_2(CartoonStep step)
	{
		_go = Service.ResourcesService.instance.resourceManager.LoadFromResources("comics.2.2") as GameObject;
		yield return StartCoroutine(_Cartoon(_go, step));
	}
	#endregion

	#region Handling of clips steps
	private float GetNextClipStep()
	{
		Debug.Log(string.Empty);
		// если достигнута определенная точка (таймстеп-мс) в анимации то анимация паузится
		float[] time;

		switch (_go.animation.clip.name) 
		{
			case "Cartoon1.1": time = new float[] { 3.2f }; break;
			case "Cartoon1.2": time = new float[] { 2.2f }; break;
			case "Cartoon1.3": time = new float[] { 2.2f, 8.2f, 20.2f }; break;
			case "Cartoon1.4": time = new float[] { 2.5f, 8.0f }; break;
			case "Cartoon1.5": time = new float[] { 3.0f }; break;
			case "CartoonFinal" : time = new float[] { 3.2f }; break;
			default : time = new float[] { }; break;
		}

		for(int i=0; i<time.Length; i++)
		{
			if(_go.animation[_go.animation.clip.name].time < time[i])
				return time[i];
		}
		
		return -1;
	}
	#endregion
#endregion
}
