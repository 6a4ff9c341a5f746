/*
 * Stores, in PlayerPrefs as 1 or 0, whether the review window was shown, raising the event on
 * every set, even when the value is unchanged.
 */
using System;
using UnityEngine;

public static class ReviewController
{
    public static event Action<bool> ReviewWindowShowed;
    
    public static bool IsReviewGameWindowShowed
    {
        get => PlayerPrefs.GetInt(nameof(IsReviewGameWindowShowed), 0) == 1;
        set
        {
            PlayerPrefs.SetInt(nameof(IsReviewGameWindowShowed), value ? 1 : 0);
            ReviewWindowShowed?.Invoke(value);
        }
    }
}
