/*
 * Collects static helpers for renderer-bounds tests, session ids, layer assignment, component
 * lookup, short number text and null-guarded destroy and enable calls. Bounds come from each
 * object's renderer, so those tests need a GameObject that has one.
 */
using System;

using Service;
using UnityEngine;

#region Code

public partial class Utils
{
    public static bool isInside(GameObject go, Vector3 point)
    {
        // Tests the point against the renderer's world-space axis-aligned box, not the mesh's
        // exact shape.
        return go.renderer.bounds.Contains(point);
    }

    public static bool isIntersect(GameObject _1, GameObject _2)
    {
        return _1.renderer.bounds.Intersects(_2.renderer.bounds);
    }

    public static bool isInside(GameObject _1, GameObject _2)
    {
        return isIntersect(_1, _2) ? false : isInside(_1, _2.renderer.bounds.max);
    }

    /// <summary>
    /// The next session guid; guids count up from 0 and are unique only while the program runs.
    /// </summary>
    private static int _guid = 0;

    public static int SGenerateSessionGuid()
    {
        // Post-increment hands out the current value, so the first call returns 0 and the next
        // returns 1.
        return _guid++;
    }

    public static void SSetLayer(GameObject target, int layer, bool recursively)
    {
        target.layer = layer;
        if (!recursively) return;

        for (int t = 0, s = target.transform.childCount; t < s; ++t)
        {
            target.transform.GetChild(t).gameObject.layer = layer;
        }
    }

    /// <summary>
    /// Returns false with component left null when go is null or has no T. The null test uses
    /// Unity's overloaded equality, so a missing component counts as null.
    /// </summary>
    public static bool GetValidatedComponent<T>(GameObject go, out T component) where T : Component
    {
        component = default(T);
        if (go == null) return false;
        component = go.GetComponent<T>();
        if (component == null) return false;

        return true;
    }

    /// <summary>
    /// Truncates to one decimal and does not round: 1234567 gives 12 after truncating v/100000, so
    /// the text is "1.2M". 1550 gives 15, so "1.5k". Values under 1000 round to the nearest integer
    /// with ties to even, so 2.5 gives "2". The separator follows the current culture.
    /// </summary>
    public static string SValue2String (Single v)
    {
        if (v >= 1000000) return String.Format ("{0:0.0}M", Math.Truncate (v / 100000) * 100000 / 1000000);
        if (v >= 1000) return String.Format ("{0:0.0}k", Math.Truncate (v / 100) * 100 / 1000);

        return Convert.ToInt32 (v).ToString ();
    }


    private static void SafeDestroy(UnityEngine.Object obj)
    {
        // Unity's equality also treats an already destroyed object as null, so it is skipped here
        // too.
        if (obj != null)
        {
            UnityEngine.Object.Destroy(obj);
        }
    }

    private static void SafeDestroyImmediate(UnityEngine.Object obj)
    {
        if (obj != null)
        {
            UnityEngine.Object.DestroyImmediate(obj);
        }
    }

    private static void SafeSetEnabled(Behaviour behaviour, Boolean enabled)
    {
        if (behaviour != null)
        {
            behaviour.enabled = enabled;
        }
    }
}

#endregion
