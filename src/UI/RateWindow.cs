using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    /// <summary>
    /// Asks the player to rate the game: rate opens the store page and closes, later only closes.
    /// </summary>
    public class RateWindow : MonoBehaviour
    {
        [SerializeField] private Button rateButton;
        [SerializeField] private Button laterButton;
        [SerializeField] private string storeUrl;

        private void Awake()
        {
            rateButton.onClick.AddListener(() =>
            {
                Application.OpenURL(storeUrl);
                Close();
            });
            laterButton.onClick.AddListener(Close);
        }

        public void Show()
        {
            gameObject.SetActive(true);
        }

        private void Close()
        {
            gameObject.SetActive(false);
        }
    }
}
