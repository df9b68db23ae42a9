using System;
using UnityEngine;

namespace Brarorix.Top.Global.Localization
{
    /// <summary>
    /// Per-language settings set in the inspector; every LanguageType may appear at most once.
    /// </summary>
    [Serializable]
    public class LanguageParametrs
    {
        public LanguageType LanguageType;

        //only for fonts, that don`t contain any letters
        public Font LanguageFont;
    }
}
