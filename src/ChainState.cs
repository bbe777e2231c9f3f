/*
 * Completes a condition by filling food chains instead of counting actions. Each accepted put
 * names a food through the basket in args[1] and an applying number in args[0]. The first
 * uncompleted chain that takes it records it, and the state completes when that chain does. Chains
 * are saved and loaded with the scene and reset on Deactivate.
 */
using Service;

public class ChainState : ConditionState {

	private const string ARRAY_CHAIN_DESCRIPTOR = "chains";

	public ChainDescriptor[] chains;

    /// <summary>
    /// As PutFruitAction passes it, args[0] is the applying number and args[1] the basket whose
    /// first product is the food; the state completes when a chain does.
    /// </summary>
    public override bool ApplyAction(AvailableAction action, object[] args){
        if (!CanProceed(action)){
            return false;
        }

        // The basket must hold at least one product; only the first component of the first product
        // decides the food.
        FruitTypes foodType = ((Basket)args[1]).gatheredProducts[0].fruitComponents[0].componentType;

        bool applyActionResult = false;
        foreach (ChainDescriptor chainDescriptor in chains){
            // args[0] must be a boxed int. Chains are tried in order, and only one chain takes
            // each put.
            if (!chainDescriptor.completed && ApplyToChain(chainDescriptor, foodType, (int)args[0])){
                applyActionResult = true;
                if (chainDescriptor.completed){
                    Complete();
                }
                break;
            }
        }
        return applyActionResult;
    }
    
    public override void Deactivate(bool force) {
        ResetChains();
        base.Deactivate(force);
    }

    protected override void _OnLoadScene(MementoComponent mementoComponent) {
        base._OnLoadScene(mementoComponent);
        chains = mementoComponent.GetFieldValue<ChainDescriptor[]>(ARRAY_CHAIN_DESCRIPTOR);
    }

    protected override void _OnSaveScene(MementoComponent mementoComponent) {
        base._OnSaveScene(mementoComponent);
        mementoComponent.AddField(ARRAY_CHAIN_DESCRIPTOR, chains);
    }
    
    protected bool ApplyToChain(ChainDescriptor chainDescriptor, FruitTypes foodType, int applyingNumber){
        bool isApplied = false;
    	if (chainDescriptor.chainType == ChainType.Sequence){
            for (int i = 0; i < chainDescriptor.chainElements.Length; ++i){
                if (chainDescriptor.chainElements[i].completed){
                    continue;
                }

                // This stops the whole scan, so a blocking element also shields later ones: with
                // elements A (maxByTime 1) and B (maxByTime 3) and an applying number of 2,
                // nothing is applied, even for food B.
                if (applyingNumber > chainDescriptor.chainElements[i].maxByTime){
                    break;
                }

                // A non-matching element is passed over, so a later matching element can take the
                // food out of order.
                if (chainDescriptor.chainElements[i].foodType == foodType){
                    isApplied = true;
                    chainDescriptor.chainElements[i].counter++;
					
                    if (chainDescriptor.chainElements[i].counter >= chainDescriptor.chainElements[i].neededNumber){
                        chainDescriptor.chainElements[i].completed = true;
                        chainDescriptor.completedCounter++;
					}
					
                    break;
				}
			}
		} else if (chainDescriptor.chainType == ChainType.Tuple){
            // Tuple chains only accept the next element in order; ApplyAction never passes a
            // completed chain, so the index stays inside the array.
            ElementDescriptor currentDescriptor  = chainDescriptor.chainElements[chainDescriptor.completedIndex + 1];
            if (applyingNumber <= currentDescriptor.maxByTime && currentDescriptor.foodType == foodType){
                isApplied = true;
                currentDescriptor.counter++;

                if (currentDescriptor.counter >= currentDescriptor.neededNumber){
                    currentDescriptor.completed = true;
                    chainDescriptor.completedCounter++;
                    chainDescriptor.completedIndex++;
				}
			}
		}

        // completedCounter counts completed elements; for example, 3 of 3 marks the chain done.
        if (chainDescriptor.completedCounter == chainDescriptor.chainElements.Length){
            chainDescriptor.completed = true;
		}

        return isApplied;
    }

	private void ResetChains(){
		foreach(ChainDescriptor chainDescriptor in chains){
			chainDescriptor.Reset();
		}
	}
}
