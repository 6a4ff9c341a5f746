/*
 * Holds text style settings: size, plus text and background colors stored as unsigned integers.
 */
using UnityEngine;

namespace YumiMediationSDK.Api
{
    struct TextOptions
    {
        internal int textSize;
        internal uint textColor;
        internal uint backgroundColor;
    }
}
