/*
 * Runs one timed income booster per button. A click asks Ad for a rewarded video. The close
 * callback starts the timer only when the video was watched. Update then counts the remaining time
 * down on the label and ends the boost, and Multiplier reports the boost while it runs.
 */
using System;
using Game.Advertisement;
using TMPro;
using UI.ListItems;
using UnityEngine;
using UnityEngine.UI;
using Utilities.Patterns;

namespace Boosters
{
    /// <summary>
    /// Income booster: its button plays a rewarded video, and a watched video makes every cut pay
    /// multiplier times as much for duration seconds.
    /// </summary>
    public class IncomeBusterButton : MonoBehaviour
    {
        [SerializeField] private Button button;
        [SerializeField] private TextMeshProUGUI timerText;
        [SerializeField] private float multiplier = 2;
        [SerializeField] private float duration = 60;

        /// <summary>
        /// Set only when this button started the current video. Every subscriber to
        /// Ad.RewardedClosed gets the callback, so without this flag a video shown by another
        /// object would also start this boost.
        /// </summary>
        private bool videoAsked;
        private bool active;
        private float endTime;

        /// <summary>
        /// 1 while the booster is idle.
        /// </summary>
        public float Multiplier => active ? multiplier : 1;

        private void Awake()
        {
            button.onClick.AddListener(OnClick);
            Ad.RewardedClosed += OnRewardedClosed;
        }

        private void OnClick()
        {
            // A running boost can't be restarted or extended, and a click with no loaded video
            // does nothing.
            if (active || !Ad.IsRewardedLoaded)
            {
                return;
            }

            videoAsked = true;
            Ad.ShowRewardedVideo();
        }

        private void OnRewardedClosed(bool watched, float id)
        {
            if (!videoAsked)
            {
                return;
            }

            videoAsked = false;
            if (watched)
            {
                active = true;
                // Time.time is scaled game time, so with Time.timeScale at 0 the boost's remaining
                // time stops as well.
                endTime = Time.time + duration;
                MonoSingleton<SoundsController>.Instance.Play(SoundType.IncomeBusterActive);
            }
        }

        private void Update()
        {
            if (!active)
            {
                return;
            }

            if (Time.time < endTime)
            {
                // The colon is escaped because TimeSpan custom formats require it. For example,
                // 75.4 s left shows 01:15, and the 60 s default first shows 00:59.
                timerText.text = TimeSpan.FromSeconds(endTime - Time.time).ToString("mm\\:ss");
                return;
            }

            active = false;
            timerText.text = "";
            MonoSingleton<SoundsController>.Instance.Play(SoundType.IncomeBusterDeactive);
        }
    }
}
