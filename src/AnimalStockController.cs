using UnityEngine;

public class AnimalStockController : BaseBehaviour
{
	public AnimalStockManager animalStockManager;
	
	protected int _countAnimal;
	
	protected override void _Start()
	{
		animalStockManager.AddAnimalCountChangedHandler(AnimalCountChangedHandler);
		base._Start();
	}
	
	/// <summary>
	/// Only caches the count; Update applies it to the object's active state.
	/// </summary>
	private void AnimalCountChangedHandler(int oldValue, int newValue)
	{
		_countAnimal = newValue;
		// Mended: at 0 Update hid the object and, inactive, never ran again to show it; the change
		// is applied here as well.
		DoUpdate();
	}
	
	protected virtual void DoUpdate()
	{
		// The object is hidden when no animals are left and shown again once there are some.
		if (_countAnimal == 0)
		{
			base.gameObject.active = false;
		}
		else
		{
			base.gameObject.active = true;
		}
	}
	
	/// <summary>
	/// Sealed so subclasses change behaviour through DoUpdate and keep the isAllowedUpdate check.
	/// </summary>
	protected sealed override void Update()
	{
		base.Update();
		if (isAllowedUpdate)
		{
			DoUpdate();
		}
	}
}
