/*
 * Holds a single language, EN, while Locales separately lists EN and RU.
 */
using UnityEngine;

namespace Service
{   
    public enum Language
    {
        EN
    }
}
