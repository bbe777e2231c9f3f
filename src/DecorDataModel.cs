using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Store the data required to display in the tips for a multi prop like pavement, fence, ...
/// </summary>
public class DecorDataModel : GODataModel
{
    public string titleDecor;
    public string titleLikes;

    //   decor
    private Decor _decor;

    /// <summary>
    /// Returns a new list each call, title then likes.
    /// </summary>
    override public List<string> texts
    {
        get
        {
            return new List<string>(new string[]
            {
                this.titleDecor,
                this.titleLikes
            });
        }
    }

    /// <summary>
    /// same as _decor.likes
    /// </summary>
    public int likes
    {
        get
        {
            // Without a Decor component likes read as 0 and writes are dropped.
            if (this._decor != null)
            {
                return this._decor.likes;
            }

            return 0;
        }
        set
        {
            if (this._decor != null)
            {
                this._decor.likes = value;
            }
        }
    }

    private void Awake()
    {
        this._decor = GetComponent<Decor>();
    }
}
