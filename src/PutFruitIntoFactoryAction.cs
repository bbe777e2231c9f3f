/*
 * A PutFruitAction with no overrides, so it behaves exactly like its base.
 */
using UnityEngine;
using Service;

public class PutFruitIntoFactoryAction : PutFruitAction
{
	public PutFruitIntoFactoryAction(Tool tool, AvailableAction action) :base(tool, action) {}
}
