/*
 * Box that holds up to capacity fruits of one kind, and calls onUpdateData after every change to
 * fruit or count.
 */
using System;
using UnityEngine;
using Service;

[Serializable]
public class FactoryBox
{
	public int capacity;
	[HideInInspector]
    [SerializeField]
	private int _count;
    [HideInInspector]
    [SerializeField]
	private FruitTypes _fruit = FruitTypes.None;
	
	public delegate void UpdateDataHandler (FactoryBox factoryBox);

	private event UpdateDataHandler _onUpdateData;
	public UpdateDataHandler onUpdateData {
		get {
			return _onUpdateData;
		}
		set {
			_onUpdateData = value;
		}
	}
	
	public FruitTypes fruit {
		get {
			return _fruit;
		}
		set {
			_fruit = value;
			_FireUpdateData ();
		}
	}
	
	public int count {
		get {
			return _count;
		}
		set {
			_count = value;
			_FireUpdateData ();
		}
	}

	public void Reset ()
	{
		fruit = FruitTypes.None;
		count = 0;
	}
	
	public bool IsAllowedFruit (FruitTypes putFruit)
	{
		// An empty box, with fruit set to None, accepts any kind of fruit.
		if (_fruit == FruitTypes.None || _fruit == putFruit) {
			return true;
		}
		
		return false;
	}
	
	public bool IsFull ()
	{
		return _count >= capacity;
	}
	
	public int PutFruits (FruitTypes putFruit)
	{
		return PutFruits (putFruit, 1);
	}
	
	/// <summary>
	/// Sets fruit without checking IsAllowedFruit, and fires the update event twice, once for fruit
	/// and once for count.
	/// </summary>
	public int PutFruits (FruitTypes putFruit, int putFruitCount)
	{
		int totalFruitCount = _count + putFruitCount;
		// With capacity 10 and count 8, putting 5 gives a total of 13 and an overload of 3: count
		// becomes 10 and 3 is returned as the fruits that did not fit.
		int overload = totalFruitCount - capacity;
		
		fruit = putFruit;
		if (overload <= 0) {
			count = totalFruitCount;	
			return 0;
		} else {
			count = capacity;
			return overload;
		}
	}
	
	private void _FireUpdateData ()
	{
		if (_onUpdateData != null) {
			_onUpdateData (this);
		}
	}
}
