/*
 * Shows a pooled warning message when a reported action matches a target action and a count
 * condition, but only on every showOnAttempt-th match. When a match is due, AddWarn restarts the
 * show coroutine. That coroutine takes a message from the GUI factory after timeToShow and returns
 * it to the factory's recycler after a further timeToHide.
 */
using UnityEngine;
using System.Collections;

public class WarnMessageController : BaseBehaviour
{
	public string message = string.Empty;
	public float timeToShow = 0.1f;
	public float timeToHide = 1.0f;

	public int showOnAttempt = 2;
	
	public AvailableAction targetAction;
	public ConditionTypes condition;
	public int targetCountOfTimesToComplete;	
	
	public GameObject guiParentObject;
	
	protected int _attemptCounter;
	protected AvailableAction _inputAvailableAction;
	protected int _inputCountOfTimesToComplete;
	protected int _inputTimesCounter;
	
	protected WarnMessage _message;
	
	public AvailableAction inputAvailableAction
	{
		set
		{
			_inputAvailableAction = value;
		}	
	}
	
	public bool AddWarn(AvailableAction action, int countOfTimesToComplete, int timesCounter)
	{
		// SoftEquals decides the match; an unmatched action returns false and leaves the attempt
		// count unchanged.
		if(!targetAction.SoftEquals(action))
		{
			return false;
		}
		
		switch(condition)
		{
		case ConditionTypes.Equal:
			if(timesCounter != targetCountOfTimesToComplete) 
			{
				return false;
			}
			break;
		case ConditionTypes.Greater:
			if(timesCounter <= targetCountOfTimesToComplete)
			{
				return false;
			}
			break;
		case ConditionTypes.Less:
			if(timesCounter >= targetCountOfTimesToComplete) 
			{
				return false;
			}
			break;
		// MaxValue compares against the caller's count to complete rather than the configured
		// target; MinValue matches only a zero counter.
		case ConditionTypes.MaxValue:
			if(timesCounter != countOfTimesToComplete)	
			{
				return false;
			}
			break;
		case ConditionTypes.MinValue:
			if(timesCounter != 0)
			{
				return false;
			}
			break;
		default:
			return false;
		}
		
		_attemptCounter++;
		
		// Matches before the due attempt still return true. With showOnAttempt 2, the first match
		// only counts, and the second shows the message and resets the counter.
		if(_attemptCounter < showOnAttempt)
		{
			return true;
		}
		
		_attemptCounter = 0;
		
		_inputAvailableAction = action;
		_inputCountOfTimesToComplete = countOfTimesToComplete;
		_inputTimesCounter = timesCounter;

		// Any pending show or hide is cancelled, and a visible message is released before the new
		// one is scheduled, so at most one message is held at a time.
		StopAllCoroutines();
		if(_message != null)
		{
			_ReleaseMessage();
		}
		
		StartCoroutine("_ShowMessage");
		
		return true;
	}

	protected void _GetMessage()
	{
		if(_message == null)
		{
			// A message is taken only when none is held, so the factory is never asked twice for
			// one controller.
			_message = Service.GuiService.instance.guiFactory.GetWarnMessage(message, guiParentObject);
		}
	}
	
	void _ReleaseMessage()
	{
		StopAllCoroutines();
		if(_message != null)
		{
			Service.GuiService.instance.guiFactory.ReleaseObject(_message.gameObject, Service.RecyclerTypes.WarnMessage);
			_message = null;
		}
	}
	
	IEnumerator _ShowMessage()
	{
		yield return StartCoroutine(_Timer(0, timeToShow));
		_GetMessage();
		
		StartCoroutine("_AutoHideMessage");
	}

	IEnumerator _HideMessage()
	{
		yield return StartCoroutine(_Timer(0, 0.1f));
		_ReleaseMessage();
	}

	IEnumerator _AutoHideMessage()
	{
		yield return StartCoroutine(_Timer(0, timeToHide));
		_ReleaseMessage();
	}
	
	IEnumerator _Timer(float startTime, float endTime)
	{
		// Waits endTime minus startTime seconds; callers pass 0 as the start, so the wait equals
		// the end value.
		yield return new WaitForSeconds((endTime - startTime));
	}
}
