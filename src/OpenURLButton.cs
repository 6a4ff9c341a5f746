/*
 * Opens the configured address when the button is clicked and logs an analytics event, doing
 * nothing if no address is set.
 */
using UnityEngine;
using UnityEngine.UI;

public class OpenURLButton : MonoBehaviour
{
    [SerializeField] private Button button;
    [SerializeField] private string url;

    private void Awake()
    {
        button?.onClick.AddListener(OnClick);
    }

    private void OnClick()
    {
        if (string.IsNullOrEmpty(url))
        {
            return;
        }
        
        Application.OpenURL(url);
        AnalyticsController.LogEvent("OpenPrivacyPolicy");
    }
}
