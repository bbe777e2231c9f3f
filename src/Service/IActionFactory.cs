/*
 * Implementations turn an AvailableAction and a Tool into an AbstractAction.
 */
using UnityEngine;

namespace Service
{
    public interface IActionFactory
    {
        AbstractAction CreateAction(AvailableAction availableAction, Tool tool);
    }
}
