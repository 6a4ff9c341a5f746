using System;
using System.Collections;
using UnityEngine;

namespace Utilities
{
    /// <summary>
    /// Coroutine building blocks: run an action after a wait, or again and again with a wait between.
    /// </summary>
    public static class CoroutineUtils
    {
        private class Runner : MonoBehaviour
        {
        }

        private static Runner runner;

        public static IEnumerator Delay(float seconds, Action action)
        {
            return ExecuteAfter(action, new WaitForSeconds(seconds));
        }

        public static IEnumerator Delay(YieldInstruction wait, Action action)
        {
            return ExecuteAfter(action, wait);
        }

        /// <summary>
        /// Acts, then waits, for ever; a null wait is one frame.
        /// </summary>
        public static IEnumerator LoopExecute(Action action, YieldInstruction wait = null)
        {
            while (true)
            {
                action();
                yield return wait;
            }
        }

        /// <summary>
        /// Waits, then acts; a null wait is one frame.
        /// </summary>
        public static IEnumerator ExecuteAfter(Action action, YieldInstruction wait = null)
        {
            yield return wait;
            action();
        }

        /// <summary>
        /// Runs the coroutine on a hidden object of its own, for callers that are not MonoBehaviours.
        /// </summary>
        public static Coroutine StartCoroutine(IEnumerator routine)
        {
            if (runner == null)
            {
                runner = new GameObject(nameof(CoroutineUtils)).AddComponent<Runner>();
            }

            return runner.StartCoroutine(routine);
        }
    }
}
