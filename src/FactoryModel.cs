/*
 * Serializable factory recipe: fruit rules, boxes, product and output settings, plus a working
 * copy of the required fruits that ResetRequired rebuilds from the serialized requiredFruits list.
 */
using System.Collections.Generic;
using Service;
using UnityEngine;

[System.Serializable]
public class FactoryModel
{
    public List<FruitTypes> requiredFruits;
    public List<FruitTypes> allowedFruits;
    public List<FruitTypes> disallowedFruits;

    public List<FactoryBox> factoryBoxes;

    public ProductTypes product;
    public FactoryTypes factoryType;

    public int outputProductsCount = 1;
    public float priceScale = 1;
    public string productPrefabName = "juice.prefab";

    private List<FruitTypes> _requiredFruits = new List<FruitTypes>();
    public List<FruitTypes> required { get { return _requiredFruits; } }
    /// <summary>
    /// Clearing first keeps repeated resets from duplicating entries; edits to required never touch
    /// requiredFruits.
    /// </summary>
    public void ResetRequired() { _requiredFruits.Clear(); _requiredFruits.AddRange(requiredFruits); }
}
