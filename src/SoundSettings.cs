using System;
using System.Collections.Generic;
using UI.ListItems;
using UnityEngine;

/// <summary>
/// The audio source that plays each sound type.
/// </summary>
public class SoundSettings : MonoBehaviour
{
    [Serializable]
    public class SoundSource
    {
        public SoundType type;
        public AudioSource source;
    }

    [SerializeField] private List<SoundSource> sounds = new List<SoundSource>();

    /// <summary>
    /// Null when no source plays that type.
    /// </summary>
    public AudioSource GetAudioSource(SoundType type)
    {
        return sounds.Find(x => x.type == type)?.source;
    }
}

public static class AudioSourceExtensions
{
    public static void PlayLoop(this AudioSource source)
    {
        source.loop = true;
        source.Play();
    }
}
