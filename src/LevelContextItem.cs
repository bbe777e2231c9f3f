/*
 * A scene object that copies its prefab name, prefab-root flag and local transform into a
 * serializable model and back. UpdateModel feeds saving, and UpdateView applies a loaded model.
 */
using UnityEngine;
using System.Collections.Generic;

public class LevelContextItem : MonoBehaviour
{
    public string prefabName;
    public bool isRootOfPrefab;
    /// <summary>
    /// For a prefab root, these are the nested items in a fixed order. A model's index points into
    /// this list, so the order must match between save and load.
    /// </summary>
    public List<LevelContextItem> childItems;

    protected LevelContextItemModel _model;
    public virtual LevelContextItemModel model
    {
        get { 
            if ( _model == null ) {
                _model = new LevelContextItemModel();
            }
            return _model;
        }
        set {
            _model = value;
        }
    }

    public virtual void UpdateModel () {
        model.isRootOfPrefab = isRootOfPrefab;
        model.prefabName = prefabName;
        model.position = gameObject.transform.localPosition.ToArray();
        model.rotation = gameObject.transform.localEulerAngles.ToArray();
        model.scale = gameObject.transform.localScale.ToArray();
    }

    public virtual void UpdateView () {
        isRootOfPrefab = model.isRootOfPrefab;
        prefabName = model.prefabName;
        gameObject.transform.localPosition = new Vector3( model.position[0], model.position[1], model.position[2] );
        gameObject.transform.localScale = new Vector3( model.scale[0], model.scale[1], model.scale[2] );
        gameObject.transform.localEulerAngles = new Vector3( model.rotation[0], model.rotation[1], model.rotation[2] );
    }
}
