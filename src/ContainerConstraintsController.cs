/*
 * Checks whether a product's components fit this container, and publishes the component through
 * shared data as containerConstraintsController. IsAllowedComponents matches each component's type
 * and count against the allowed and disallowed lists, with an Any entry acting as a wildcard.
 * CompareDifficultProducts is a fixed recipe table in which each allowed output type accepts one
 * input mix, checked in either order for two-ingredient recipes.
 */
using UnityEngine;
using System.Collections.Generic;

public class ContainerConstraintsController : BaseBehaviour
{
	public Service.ProductTypes  productType = Service.ProductTypes.None;
	/// <summary>
	/// Each entry pairs a componentType with a count, and Any works as a wildcard in both lists.
	/// </summary>
	public List<ProductComponent> allowedComponents;
	public List<ProductComponent> disallowedComponents;



	/// <summary>
	/// Components are tested in order. A disallowed match rejects the whole list at once, while the
	/// first component that passes and matches an allowed entry accepts the list, leaving later
	/// components unchecked. An empty list, or one where nothing matches an allowed entry, gives
	/// false.
	/// </summary>
	public bool IsAllowedComponents(List<ProductComponent> components)
	{
		foreach (ProductComponent component in components)
		{
			// CHECK THAT IS NOT DISALLOWED
			ProductComponent c = component;

			// TrueForAll fails when any disallowed entry is Any or equals this component in both
			// type and count; an empty disallowed list bans nothing.
			if (disallowedComponents.TrueForAll(delegate(ProductComponent dc) {
														return ((dc.componentType != Service.FruitTypes.Any) && ((dc.componentType != c.componentType) || (dc.count != c.count)));
													}) == false)
			{
				return false;
			}
			// CHECK THAT IS ACCEPTABLE
			if (allowedComponents.Exists(delegate(ProductComponent ac) {
										     	// Allowed entries need the same type and the same
										     	// count, so Apple x3 does not satisfy an Apple x2
										     	// entry; an Any entry accepts every component.
										     	return ((ac.componentType == Service.FruitTypes.Any) || ((ac.componentType == c.componentType) && (ac.count == c.count)));
										 }))
			{
				// Example: with no disallowed entries and allowed [Apple x3], the list [Cherry x2,
				// Apple x3] passes Cherry on to the next component, then returns true at Apple.
				return true;
			}
		}

		return false;
	}


	/// <summary>
	/// Returns true when bp is exactly the recipe for an output type named in allowedComponents;
	/// only that entry's type is checked, not its count. The Count test before each block keeps the
	/// [0] and [1] reads in range, and the first recipe that matches returns.
	/// </summary>
	public bool CompareDifficultProducts(BaseProduct bp)
	{
		if ((bp.fruitComponents.Count == 2) && (allowedComponents.Exists(delegate(ProductComponent ac) {
										     	return ((ac.componentType == Service.FruitTypes.Salad));
										 })))
		{
			// Either order is accepted, but both counts must be exact: Tomato x3 with Cucumber x3
			// passes, while Tomato x4 with Cucumber x3 does not.
			if ((bp.fruitComponents[0].componentType == Service.FruitTypes.Tomato) && (bp.fruitComponents[0].count == 3) && (bp.fruitComponents[1].componentType == Service.FruitTypes.Cucumber) && (bp.fruitComponents[1].count == 3) ||
				(bp.fruitComponents[0].componentType == Service.FruitTypes.Cucumber) && (bp.fruitComponents[0].count == 3) && (bp.fruitComponents[1].componentType == Service.FruitTypes.Tomato) && (bp.fruitComponents[1].count == 3))
			{
				return true;
			}
		}

		if ((bp.fruitComponents.Count == 2) && (allowedComponents.Exists(delegate(ProductComponent ac) {
										     	return ((ac.componentType == Service.FruitTypes.BouquetLilyChamomile));
										 })))
		{
			// The bouquets follow the same pattern, with three of each flower in either order.
			if ((bp.fruitComponents[0].componentType == Service.FruitTypes.LilyFlower) && (bp.fruitComponents[0].count == 3) && (bp.fruitComponents[1].componentType == Service.FruitTypes.ChamomileFlower) && (bp.fruitComponents[1].count == 3) ||
				(bp.fruitComponents[0].componentType == Service.FruitTypes.ChamomileFlower) && (bp.fruitComponents[0].count == 3) && (bp.fruitComponents[1].componentType == Service.FruitTypes.LilyFlower) && (bp.fruitComponents[1].count == 3))
			{
				return true;
			}
		}

		if ((bp.fruitComponents.Count == 2) && (allowedComponents.Exists(delegate(ProductComponent ac) {
										     	return ((ac.componentType == Service.FruitTypes.BouquetWhiteRedRoses));
										 })))
		{
			if ((bp.fruitComponents[0].componentType == Service.FruitTypes.WhiteRoseFlower) && (bp.fruitComponents[0].count == 3) && (bp.fruitComponents[1].componentType == Service.FruitTypes.RedRoseFlower) && (bp.fruitComponents[1].count == 3) ||
				(bp.fruitComponents[0].componentType == Service.FruitTypes.RedRoseFlower) && (bp.fruitComponents[0].count == 3) && (bp.fruitComponents[1].componentType == Service.FruitTypes.WhiteRoseFlower) && (bp.fruitComponents[1].count == 3))
			{
				return true;
			}
		}

		// Single-ingredient recipes need exactly six of one input and no second component.
		if (bp.fruitComponents.Count == 1)
		{
			// Six Apple gives AppleJuice, while three Apple with three Orange is MultiJuice below.
			if ((bp.fruitComponents[0].componentType == Service.FruitTypes.Apple) && (bp.fruitComponents[0].count == 6) && ((allowedComponents.Exists(delegate(ProductComponent ac) {
										     	return ((ac.componentType == Service.FruitTypes.AppleJuice));
										 }))))
			{
				return true;
			}
		}

		if ((bp.fruitComponents.Count == 2) && (allowedComponents.Exists(delegate(ProductComponent ac) {
										     	return ((ac.componentType == Service.FruitTypes.MultiJuice));
										 })))
		{
			if ((bp.fruitComponents[0].componentType == Service.FruitTypes.Apple) && (bp.fruitComponents[0].count == 3) && (bp.fruitComponents[1].componentType == Service.FruitTypes.Orange) && (bp.fruitComponents[1].count == 3) ||
				(bp.fruitComponents[0].componentType == Service.FruitTypes.Orange) && (bp.fruitComponents[0].count == 3) && (bp.fruitComponents[1].componentType == Service.FruitTypes.Apple) && (bp.fruitComponents[1].count == 3))
			{
				return true;
			}
		}

		if ((bp.fruitComponents.Count == 2) && (allowedComponents.Exists(delegate(ProductComponent ac) {
										     	return ((ac.componentType == Service.FruitTypes.Jam));
										 })))
		{
			// Jam takes three Cherry and three Apricot.
			if ((bp.fruitComponents[0].componentType == Service.FruitTypes.Cherry) && (bp.fruitComponents[0].count == 3) && (bp.fruitComponents[1].componentType == Service.FruitTypes.Apricot) && (bp.fruitComponents[1].count == 3) ||
				(bp.fruitComponents[0].componentType == Service.FruitTypes.Apricot) && (bp.fruitComponents[0].count == 3) && (bp.fruitComponents[1].componentType == Service.FruitTypes.Cherry) && (bp.fruitComponents[1].count == 3))
			{
				return true;
			}
		}

		if (bp.fruitComponents.Count == 1)
		{
			if ((bp.fruitComponents[0].componentType == Service.FruitTypes.Potato) && (bp.fruitComponents[0].count == 6) && ((allowedComponents.Exists(delegate(ProductComponent ac) {
										     	return ((ac.componentType == Service.FruitTypes.PotatoChips));
										 }))))
			{
				return true;
			}
		}

		if ((bp.fruitComponents.Count == 2) && (allowedComponents.Exists(delegate(ProductComponent ac) {
										     	return ((ac.componentType == Service.FruitTypes.PepperChips));
										 })))
		{
			// Here the counts differ: one PotatoChips with three Pepper4R.
			if ((bp.fruitComponents[0].componentType == Service.FruitTypes.PotatoChips) && (bp.fruitComponents[0].count == 1) && (bp.fruitComponents[1].componentType == Service.FruitTypes.Pepper4R) && (bp.fruitComponents[1].count == 3) ||
				(bp.fruitComponents[0].componentType == Service.FruitTypes.Pepper4R) && (bp.fruitComponents[0].count == 3) && (bp.fruitComponents[1].componentType == Service.FruitTypes.PotatoChips) && (bp.fruitComponents[1].count == 1))
			{
				return true;
			}
		}
		if ((bp.fruitComponents.Count == 2) && (allowedComponents.Exists(delegate(ProductComponent ac) {
										     	return ((ac.componentType == Service.FruitTypes.MushroomChips));
										 })))
		{
			// This also takes one PotatoChips, with three WhiteMushroom.
			if ((bp.fruitComponents[0].componentType == Service.FruitTypes.PotatoChips) && (bp.fruitComponents[0].count == 1) && (bp.fruitComponents[1].componentType == Service.FruitTypes.WhiteMushroom) && (bp.fruitComponents[1].count == 3) ||
				(bp.fruitComponents[0].componentType == Service.FruitTypes.WhiteMushroom) && (bp.fruitComponents[0].count == 3) && (bp.fruitComponents[1].componentType == Service.FruitTypes.PotatoChips) && (bp.fruitComponents[1].count == 1))
			{
				return true;
			}
		}
		if ((bp.fruitComponents.Count == 2) && (allowedComponents.Exists(delegate(ProductComponent ac) {
										     	return ((ac.componentType == Service.FruitTypes.Sushi));
										 })))
		{
			// Rise is shared by Sushi and Rolls, and only the second ingredient, Fish or Shrimp,
			// tells them apart.
			if ((bp.fruitComponents[0].componentType == Service.FruitTypes.Fish) && (bp.fruitComponents[0].count == 3) && (bp.fruitComponents[1].componentType == Service.FruitTypes.Rise) && (bp.fruitComponents[1].count == 3) ||
				(bp.fruitComponents[0].componentType == Service.FruitTypes.Rise) && (bp.fruitComponents[0].count == 3) && (bp.fruitComponents[1].componentType == Service.FruitTypes.Fish) && (bp.fruitComponents[1].count == 3))
			{
				return true;
			}
		}
		if ((bp.fruitComponents.Count == 2) && (allowedComponents.Exists(delegate(ProductComponent ac) {
										     	return ((ac.componentType == Service.FruitTypes.Rolls));
										 })))
		{
			if ((bp.fruitComponents[0].componentType == Service.FruitTypes.Shrimp) && (bp.fruitComponents[0].count == 3) && (bp.fruitComponents[1].componentType == Service.FruitTypes.Rise) && (bp.fruitComponents[1].count == 3) ||
				(bp.fruitComponents[0].componentType == Service.FruitTypes.Rise) && (bp.fruitComponents[0].count == 3) && (bp.fruitComponents[1].componentType == Service.FruitTypes.Shrimp) && (bp.fruitComponents[1].count == 3))
			{
				return true;
			}
		}

		if ((bp.fruitComponents.Count == 2) && (allowedComponents.Exists(delegate(ProductComponent ac) {
										     	return ((ac.componentType == Service.FruitTypes.Conserves));
										 })))
		{
			// Conserves takes three Garlic and three Bean.
			if ((bp.fruitComponents[0].componentType == Service.FruitTypes.Garlic) && (bp.fruitComponents[0].count == 3) && (bp.fruitComponents[1].componentType == Service.FruitTypes.Bean) && (bp.fruitComponents[1].count == 3) ||
				(bp.fruitComponents[0].componentType == Service.FruitTypes.Bean) && (bp.fruitComponents[0].count == 3) && (bp.fruitComponents[1].componentType == Service.FruitTypes.Garlic) && (bp.fruitComponents[1].count == 3))
			{
				return true;
			}
		}

		if (bp.fruitComponents.Count == 1)
		{
			// Sugar needs exactly six Beet.
			if ((bp.fruitComponents[0].componentType == Service.FruitTypes.Beet) && (bp.fruitComponents[0].count == 6) && ((allowedComponents.Exists(delegate(ProductComponent ac) {
										     	return ((ac.componentType == Service.FruitTypes.Sugar));
										 }))))
			{
				return true;
			}
		}

		if (bp.fruitComponents.Count == 1)
		{
			// Six TomatoGiant is Catchup, while three TomatoGiant with three PumpkinGiant is
			// Marinade below.
			if ((bp.fruitComponents[0].componentType == Service.FruitTypes.TomatoGiant) && (bp.fruitComponents[0].count == 6) && ((allowedComponents.Exists(delegate(ProductComponent ac) {
										     	return ((ac.componentType == Service.FruitTypes.Catchup));
										 }))))
			{
				return true;
			}
		}

		if ((bp.fruitComponents.Count == 2) && (allowedComponents.Exists(delegate(ProductComponent ac) {
										     	return ((ac.componentType == Service.FruitTypes.Marinade));
										 })))
		{
			if ((bp.fruitComponents[0].componentType == Service.FruitTypes.TomatoGiant) && (bp.fruitComponents[0].count == 3) && (bp.fruitComponents[1].componentType == Service.FruitTypes.PumpkinGiant) && (bp.fruitComponents[1].count == 3) ||
				(bp.fruitComponents[0].componentType == Service.FruitTypes.PumpkinGiant) && (bp.fruitComponents[0].count == 3) && (bp.fruitComponents[1].componentType == Service.FruitTypes.TomatoGiant) && (bp.fruitComponents[1].count == 3))
			{
				return true;
			}
		}

		// No recipe matched, which includes the case where bp has no components or more than two.
		return false;
	}



	#region LIFECYCLE
	/// <summary>
	/// Registers this component so that others sharing the data can reach the container rules.
	/// </summary>
	protected override void OnResolveSharedData (SharedData sharedData)
	{
		base.OnResolveSharedData (sharedData);
		
    	sharedData.containerConstraintsController = this;
	}
	#endregion
}
