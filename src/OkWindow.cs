/*
 * A one-button message box. Show fills the three labels and activates the object. The OK listener
 * added in Awake deactivates the window before it raises OkClicked, so handlers see it already
 * hidden.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A message with one button: OK closes it and raises OkClicked.
/// </summary>
public class OkWindow : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI descriptionText;
    [SerializeField] private TextMeshProUGUI titleText;
    [SerializeField] private TextMeshProUGUI okButtonText;
    [SerializeField] private Button okButton;

    public event Action OkClicked;

    private void Awake()
    {
        okButton.onClick.AddListener(() =>
        {
            gameObject.SetActive(false);
            OkClicked?.Invoke();
        });
    }

    public void Show(string description, string title, string okText)
    {
        descriptionText.text = description;
        titleText.text = title;
        okButtonText.text = okText;
        gameObject.SetActive(true);
    }
}
