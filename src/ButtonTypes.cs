/*
 * Serializable button kinds, Ok and Cancel; Ok is the zero default.
 */
using System;

[Serializable]
public enum ButtonTypes
{
    Ok,
    Cancel
}
