/*
 * Shows a tutorial overlay until the player passes it once, a flag kept in PlayerPrefs. Passing
 * takes countTupForPassing presses or one hold lasting minTimeFingerPressedForPassing seconds.
 * Passing saves the flag, hides the object and logs an analytics event.
 */
using System.Collections.Generic;
using Sirenix.Utilities;
using UnityEngine;

[RequireComponent(typeof(Animator))]
public class TutorialController : MonoBehaviour
{
    [SerializeField] private float minTimeFingerPressedForPassing = 1f;
    [SerializeField] private int countTupForPassing = 2;
    private Animator animator;
    private float fingerOnScreenTimeCounter;
    private int countClick;
    /// <summary>
    /// Stored as 1 or 0 because PlayerPrefs has no bool type; a missing key reads as not passed.
    /// </summary>
    public static bool PlayerPassedTutorial
    {
        get => PlayerPrefs.GetInt("PlayerPassedTutorial", 0) == 1;
        private set
        {
            PlayerPrefs.SetInt("PlayerPassedTutorial", value ? 1 : 0);
            PlayerPrefs.Save();
        }
    }

    private void Awake() => animator = GetComponent<Animator>();

    private void Start() 
    {
        if (PlayerPassedTutorial)
        {
            gameObject.SetActive(false);
            return;
        }

        // The true argument includes inactive children, so every child object is switched on
        // before the idle animation plays.
        GetComponentsInChildren<Transform>(true).ForEach(c => c.gameObject.SetActive(true));
        animator.Play("Idle");
    }

    private void Update() 
    {
        if (Input.GetMouseButtonDown(0)) 
        {
            // Presses are never reset, so they count across the whole time the object is active;
            // with the default, the second press passes.
            countClick++;
            if (countClick >= countTupForPassing) 
            {
                Passing();
            }
        }

        if (Input.GetMouseButton(0)) 
        {
            // Hold time builds up frame by frame and resets only on the release frame, when
            // GetMouseButton is already false.
            fingerOnScreenTimeCounter += Time.deltaTime;
            if (fingerOnScreenTimeCounter >= minTimeFingerPressedForPassing)
            {
                Passing();
            }
        }
        else if (Input.GetMouseButtonUp(0)) fingerOnScreenTimeCounter = 0;
    }

    private void Passing() 
    {
        PlayerPassedTutorial = true;
        gameObject.SetActive(false);
        // The event is sent to these four analytics backends.
        List<AnalyticsController.AnalyticType> types = new()
        {
            AnalyticsController.AnalyticType.Flurry,
            AnalyticsController.AnalyticType.FB,
            AnalyticsController.AnalyticType.GA,
            AnalyticsController.AnalyticType.AppsFlyer
        };
        AnalyticsController.LogEvent("PassedTutorial", types);
    }
}
