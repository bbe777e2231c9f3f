/*
 * Keeps an animal count between zero and maxCapacity and tells subscribers the old and new values
 * each time it moves by one. decAnimalCount raises the count until it reaches maxCapacity, and
 * incAnimalCount lowers it until zero. At a bound, either call leaves the count alone and raises
 * no event.
 */
using Service;
using UnityEngine;
public class AnimalStockManager : EventDispatcher 
{
public delegate void AnimalCountChangedHandler(int  oldValue,int  newValue);
public int maxCapacity=1;
protected int _currentAnimalCount=0;
private void OnAnimalCountChanged(int  oldValue,int  newValue){
// One two-element array is created on first use and refilled on each change, rather than a new
// array per event.
if(args==null)args=new object[2];
args[0]=oldValue;
args[1]=newValue;
this._DispatchEvent(this._animalCountChangedHandlers,args,"AnimalStockManager.OnAnimalCountChanged");
}

public void AddAnimalCountChangedHandler(AnimalCountChangedHandler handler){
this._animalCountChangedHandlers+=handler;
}

public void RemoveAnimalCountChangedHandler(AnimalCountChangedHandler handler){
this._animalCountChangedHandlers-=handler;
}

private object[] args;
protected	AnimalCountChangedHandler			_animalCountChangedHandlers;
public void decAnimalCount(){
if(_currentAnimalCount<maxCapacity){
int old=_currentAnimalCount;
_currentAnimalCount++;
OnAnimalCountChanged(old,_currentAnimalCount);
}
else
{
// full
}
}
public void incAnimalCount(){
if(_currentAnimalCount>0){
int old=_currentAnimalCount;
_currentAnimalCount--;
OnAnimalCountChanged(old,_currentAnimalCount);
}
else
{
// empty
}
}
}
