/*
 * Saves the scene's level items to a binary file and rebuilds a level from one. SaveContext
 * numbers each found LevelContextItem by its array position, records parent, child and base-parent
 * links in its model, and serializes the model list. LoadContext deserializes the list through a
 * type-limiting binder, loads the prefab for each prefab-root model and reuses prefab-provided
 * childItems for the rest, then pushes the models into the views. Both sides rely on a model's uid
 * equalling its index in the saved list.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;

public class LevelContext : MonoBehaviour
{
    public string levelAssetName;

    /// <summary>
    /// Filled on the first read of dataPath and reused after that, so a later change of working
    /// directory does not move the files.
    /// </summary>
    private string _cachedDataPath = null;
    public string dataPath
    {
        get
        {
            if ( _cachedDataPath == null )
            {
                var dir = Directory.GetCurrentDirectory();
                var rootDir = "game_settings";
                // Example: a working directory of C:\Game gives C:/Game/game_settings/. A single
                // Replace pass collapses doubled slashes.
                _cachedDataPath = (dir + "/" + rootDir).Replace('\\', '/').Replace("//", "/");
                if ( !_cachedDataPath.EndsWith("/") ) { _cachedDataPath += '/'; }
                Debug.Log( "[SoundManager] dataPath = {" + _cachedDataPath + "}" );
            }
            return _cachedDataPath;
        }
    }

    /// <summary>
    /// Accepts primitives, strings and LevelContextItemModel types, plus arrays and List&lt;&gt; of
    /// them, checked recursively. So float[] and List&lt;int&gt; pass, while any other generic is
    /// refused.
    /// </summary>
    private sealed class ModelBinder : SerializationBinder
    {
        public override Type BindToType ( string assemblyName, string typeName ) {
            // throwOnError is false, so a name that does not resolve yields null and is refused
            // the same way as a disallowed type. The exception aborts Deserialize.
            var type = Type.GetType( typeName + ", " + assemblyName, false );
            if ( type == null || !_IsAllowed( type ) ) {
                throw new SerializationException( "[LevelContext.LoadContext] type not allowed: " + typeName );
            }
            return type;
        }

        private static bool _IsAllowed ( Type type ) {
            if ( type.IsArray ) { return _IsAllowed( type.GetElementType() ); }
            if ( type.IsGenericType ) {
                if ( type.GetGenericTypeDefinition() != typeof(List<>) ) { return false; }
                return _IsAllowed( type.GetGenericArguments()[0] );
            }
            return type.IsPrimitive || type == typeof(string) || typeof(LevelContextItemModel).IsAssignableFrom( type );
        }
    }

    /// <summary>
    /// Returns false, after logging, on any failure. That covers a missing file, a refused type,
    /// and content that is not a model list (models is then null and models.Count throws). It also
    /// covers a repeated uid, which makes repo.Add throw.
    /// </summary>
    public bool LoadContext ( string contextName ) {
        try {
            BinaryFormatter bf = new BinaryFormatter();
            bf.Binder = new ModelBinder();
            FileStream file = new FileStream( dataPath + contextName, FileMode.Open, FileAccess.Read );

            List<LevelContextItemModel> models = bf.Deserialize( file ) as List<LevelContextItemModel>;
            file.Flush();
            file.Close();
            
            Dictionary<int, LevelContextItem> itemsRepo = new Dictionary<int, LevelContextItem>( models.Count );
            // Building depth first from the parentless models puts each prefab root in itemsRepo
            // before any of its descendants looks it up by baseParentUid.
            var rootModels = _GetRootModels( models );
            foreach ( var rootModel in rootModels ) {
                _BuildItem( rootModel, this.transform, models, itemsRepo );
            }

            _UpdateItemViews( itemsRepo );

        } catch ( Exception ex ) {
            Debug.LogError( string.Format( "{0}", ex.ToString() ) );
            return false;
        }

        return true;
    }

    private List<LevelContextItemModel> _GetRootModels ( List<LevelContextItemModel> models )
    {
        List<LevelContextItemModel> rootModels = new List<LevelContextItemModel>();
        foreach ( var model in models ) { 
            if ( model.parentUid == -1 ) { rootModels.Add( model ); }
        }
        
        return rootModels;
    }

    /// <summary>
    /// A non-root item is not created here. It is the entry at model.index in its base parent's
    /// childItems, filled on the loaded prefab. models[childUid] works only because uids are list
    /// indices.
    /// </summary>
    private bool _BuildItem ( LevelContextItemModel currentModel, Transform parent, List<LevelContextItemModel> models, Dictionary<int, LevelContextItem> repo )
    {
        LevelContextItem current = null;
        if ( currentModel.isRootOfPrefab ) {
            var root = Service.ResourcesService.instance.resourceManager.LoadFromResources(currentModel.prefabName) as GameObject;
            root.transform.parent = parent;
            Utils.GetValidatedComponent(root, out current);
        } else {
            var parentItem = repo[ currentModel.baseParentUid ];
            current = parentItem.childItems[currentModel.index];
        }

        current.model = currentModel;
        if ( repo.ContainsKey( currentModel.uid ) ) { Debug.Log( "" ); }
        repo.Add( currentModel.uid, current );

        if ( currentModel.childrenUid != null ) {
            foreach ( var childUid in currentModel.childrenUid ) {
                _BuildItem( models[childUid], current.transform, models, repo );
            }
        }

        return true;
    }

    private void _UpdateItemViews ( Dictionary<int, LevelContextItem> repo ) {
        foreach ( var item in repo.Values ) {
            item.UpdateView();
        }
    }

    /// <summary>
    /// The order of steps matters: parent links store uids, and base parents are found by walking
    /// parent links. The file name is always l.txt under dataPath.
    /// </summary>
    public bool SaveContext ()
    {
        try {
            LevelContextItem[] contextItems = (LevelContextItem[])FindSceneObjectsOfType( typeof(LevelContextItem) );
            _SetupUid( contextItems );
            _SetupParentChildRelations( contextItems );
            _SetupBaseParentUid( contextItems );

            List<LevelContextItemModel> models = _Item2Model( contextItems );

            BinaryFormatter bf = new BinaryFormatter();
            FileStream file = new FileStream( dataPath + "l.txt", FileMode.OpenOrCreate, FileAccess.Write );

            bf.Serialize( file, models );
            file.Flush();
            file.Close();
        } catch ( Exception ex ) {
            Debug.LogError( string.Format( "{0}", ex.ToString() ) );
            return false;
        }

        return true;
    }

    /// <summary>
    /// The uid is the item's index in contextItems. UpdateModel then captures the prefab data and
    /// local transform that will be written.
    /// </summary>
    private void _SetupUid ( LevelContextItem[] contextItems ) {
        if ( contextItems == null ) { throw new Exception( "[LevelContext.SaveContext] no items found." ); }
        int index = 0;
        foreach ( var item in contextItems ) {
            item.model.uid = index++;
            item.UpdateModel();
        }
    }

    /// <summary>
    /// Compares every pair of items to link each one to the item whose transform is its direct
    /// parent. Models stay on the items between saves, so the Contains check keeps a repeated save
    /// from adding a child uid twice.
    /// </summary>
    private LevelContextItem _SetupParentChildRelations ( LevelContextItem[] contextItems ) {
        LevelContextItem root = null;

        foreach ( var item in contextItems ) {
            foreach ( var toCheckItem in contextItems ) {
                if ( item == toCheckItem ) { continue; }
                if ( item.gameObject.transform.parent == toCheckItem.gameObject.transform ) {
                    item.model.parentUid = toCheckItem.model.uid;
                    if ( toCheckItem.model.childrenUid == null || !toCheckItem.model.childrenUid.Contains( item.model.uid ) ) {
                        toCheckItem.model.AddChild( item.model.uid );
                    }
                    break;
                }
            }
        }

        return root;
    }

    private void _SetupBaseParentUid ( LevelContextItem[] contextItems ) {
        if ( contextItems == null ) { throw new Exception( "[LevelContext.SaveContext] no items found." ); }

        foreach ( var item in contextItems ) {
            if ( item.model.isRootOfPrefab == true ) { continue; }

            _SetupBaseParentUid( item, contextItems );
        }
    }

    /// <summary>
    /// Climbs parent links, indexing contextItems by uid, until it reaches a prefab root or a
    /// top-level item. Example: item 5 under item 3 under prefab root 1 gets baseParentUid 1, and
    /// its index is its position in item 1's childItems.
    /// </summary>
    private void _SetupBaseParentUid ( LevelContextItem item, LevelContextItem[] contextItems ) {
        var baseParent = item;
        while ( baseParent.model.parentUid != -1 && baseParent.model.isRootOfPrefab == false ) {
            baseParent = contextItems[baseParent.model.parentUid];
        }
        if ( item != baseParent ) {
            item.model.index = _GetItemIndex( item, baseParent );
            item.model.baseParentUid = baseParent.model.uid;
        }
    }

    /// <summary>
    /// Returns -1 when the item is not in the list.
    /// </summary>
    private int _GetItemIndex ( LevelContextItem item, LevelContextItem baseParent ) {
        for ( int i = 0, iMax = baseParent.childItems.Count; i < iMax; i++ ) {
            if ( baseParent.childItems[i] == item ) {
                return i;
            }
        }
        return -1;
    }


    private List<LevelContextItemModel> _Item2Model ( LevelContextItem[] contextItems ) {
        List<LevelContextItemModel> models = new List<LevelContextItemModel>(contextItems.Length);
        foreach ( var item in contextItems ) {
            models.Add( item.model );
        }
        return models;
    }

}
