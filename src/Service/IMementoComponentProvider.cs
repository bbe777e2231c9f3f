/*
 * Implementers receive a Memento in separate callbacks for scene save and scene load.
 */
using UnityEngine;

using Service;

namespace Service {
    public interface IMementoComponentProvider
    {
        void OnSaveScene(Memento safeMemento);

        void OnLoadScene(Memento loadedMemento);
    }
}
