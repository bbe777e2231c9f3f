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
	/// Caches the count and applies it at once, since a hidden object's Update does not run.
	/// </summary>
	private void AnimalCountChangedHandler(int oldValue, int newValue)
	{
		_countAnimal = newValue;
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
