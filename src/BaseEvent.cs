using UnityEngine;
using System.Timers;

/// <summary>
/// 游戏中动作事件的公共基类；
/// </summary>
public class BaseEvent
{
	public GameEventTypes eventType;

	/// <summary>
	/// 此动作的发起的源对象；
	/// </summary>
	public _ActionController holderActionController ;
	/// <summary>
	/// Leaves eventType at its default and holderActionController null until assigned.
	/// </summary>
	public BaseEvent ()
	{
	}
}
