/*
 * Holds settings for an ad attribution label: its options position, text, text and background
 * colors, text size and visibility.
 */
using UnityEngine;

namespace YumiMediationSDK.Api
{
    struct AdAttribution
    {
        internal AdOptionViewPosition AdOptionsPosition;
        internal string text;
        internal uint textColor;
        internal uint backgroundColor;
        internal int textSize;
        internal bool hide;
    }
}
