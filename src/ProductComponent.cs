/*
 * Serializable recipe entry giving a fruit type, a count and an optional any-of list; the copy
 * constructor shares the same anyOfList array with its source.
 */
using UnityEngine;
using System;
using Service;

[Serializable]
public class ProductComponent
{
    public FruitTypes componentType;
    public int count;
    public FruitTypes[] anyOfList;

    public ProductComponent()
    {
        count = 0;
        componentType = FruitTypes.None;
    }

    public ProductComponent(ProductComponent product)
    {
        componentType = product.componentType;
        count = product.count;
        anyOfList = product.anyOfList;
    }
}
