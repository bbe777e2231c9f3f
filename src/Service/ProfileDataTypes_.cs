/*
 * Names parts of profile data and is marked Serializable. Profile is 0 and recipeList is 6.
 */
using UnityEngine;
using System;

namespace Service
{
    [Serializable]
    public enum ProfileDataTypes_
    {
        Profile,
        Profile_Name,
        Options_Audio,
        Options_Video,
        Level,
        itemList,
        recipeList
    }
}
