/*
 * Lets subclasses fire handler delegates behind a game-mode check. _DispatchEvent returns null
 * when that check fails or no handler is set. Otherwise _FireEvent invokes the delegate through
 * DynamicInvoke and returns its result, logging in debug mode.
 */
using System;
using UnityEngine;
using Service;

public abstract class EventDispatcher : BaseBehaviour {

    protected object _DispatchEvent(Delegate handler, object[] args, string dispatcherHandlerName) {

		if (!_IsAllowedGameMode()) {
			return null;
		}

        if (ConfigurationService.instance.isDebugMode()) {
            Debug.Log(dispatcherHandlerName+ " fired.");
        }

		if (handler != null) {
			return _FireEvent(handler, args);
		}

		return null;
	}
	
	protected object _FireEvent(Delegate handler, object[] args) {
        if (ConfigurationService.instance.isDebugMode()) {
            Debug.Log(handler.GetType().Name+ " fired.");
        }
        return handler.DynamicInvoke(args);
	}
	
}
