/*
 * Animates the money display by linear interpolation. ChangeScore starts a count from the value on
 * screen to the accumulated target. Update advances progress by Time.deltaTime / countTime each
 * frame until it reaches 1.
 */
using UnityEngine;

namespace UI.Views
{
    /// <summary>
    /// Shows the money through its GoldViewController: income counts up to the new sum over countTime,
    /// spending shows at once.
    /// </summary>
    public class ScoreView : MonoBehaviour
    {
        [SerializeField] private GoldViewController goldView;
        [SerializeField] private float countTime = 0.5f;

        private double shown;
        private double from;
        private double target;
        private float progress = 1;

        public void Init(double value)
        {
            shown = from = target = value;
            progress = 1;
            goldView.ViewGold = (float)value;
        }

        public void ChangeScoreImmediately(double delta)
        {
            // Builds on target rather than shown, so a change made during a count isn't lost: the
            // display jumps straight to the final sum.
            Init(target + delta);
        }

        public void ChangeScore(double delta)
        {
            // Starting from shown keeps the count smooth. For example, at 150 on the way from 100
            // to 200, a change of +50 runs from 150 to 250.
            from = shown;
            target += delta;
            progress = 0;
        }

        private void Update()
        {
            if (progress >= 1)
            {
                return;
            }

            // With countTime 0 the division gives infinity and Min clamps it to 1, so the count
            // finishes in one frame.
            progress = Mathf.Min(1, progress + Time.deltaTime / countTime);
            shown = from + (target - from) * progress;
            goldView.ViewGold = (float)shown;
        }
    }
}
