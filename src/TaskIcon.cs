/*
 * Numbered marker tied to a queued task; setting number updates its label.
 */
using UnityEngine;

public class TaskIcon : MonoBehaviour {
    public ActionTask targetTask { get; set; }
    private int _number;
    public UILabel labelNumber;

    public int number {
        get { return _number; }
        set { 
			_number = value;
			labelNumber.text = _number.ToString();
		}
    }
}
