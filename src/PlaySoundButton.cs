/*
 * Plays the chosen sound type through the shared sound controller each time the assigned button is
 * clicked.
 */
using UnityEngine;
using UnityEngine.UI;
using UI.ListItems;
using Utilities.Patterns;

public class PlaySoundButton : MonoBehaviour
{
    [SerializeField] private Button button;
    [SerializeField] private SoundType type;

    private void Start()
    {
        button.onClick.AddListener(PlaySound);
    }

    private void PlaySound()
    {
        MonoSingleton<SoundsController>.Instance.Play(type); 
    }
}
