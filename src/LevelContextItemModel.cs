/*
 * Serializable record of one level item. It holds the uids that link it into the saved tree (-1
 * meaning none), its prefab data, and its local transform stored as float arrays.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class LevelContextItemModel
{
    public int uid = -1;
    public int parentUid = -1;
    public int baseParentUid = -1;
    public int index = -1; //index in base parent child items list
    public List<int> childrenUid;
    public string prefabName;
    public bool isRootOfPrefab;
    public float[] position;
    public float[] rotation;
    public float[] scale;

    public void AddChild ( int childUid ) {
        if ( childrenUid == null ) { childrenUid = new List<int>(); }
        childrenUid.Add( childUid );
    }
}
