/*
 * Plays sounds by type from the assigned sound settings, with a global mute flag and optional
 * logging. A type listed with a positive delta is throttled: it plays again only after that many
 * seconds have passed since it last played. Loop and stop calls pass straight through to the audio
 * source for the type, unless sound is muted.
 */
using System.Collections.Generic;
using UI.ListItems;
using UnityEngine;
using Utilities.Patterns;
using UnityEngine.Serialization;

public class SoundsController : MonoSingleton<SoundsController>
{
    [SerializeField] private bool soundMute;
    [FormerlySerializedAs("SS")] 
    [SerializeField] private SoundSettings soundSettings;
    [SerializeField] private List<SoundSetting> sounds = new List<SoundSetting>();
    [SerializeField] private bool soundsLoggingEnabled;
    private Dictionary<SoundType, float> minRepeatDelays = new Dictionary<SoundType, float>();

    protected override void Awake()
    {
        base.Awake();

        // Each throttled type gets a last-played time of 0. Dictionary.Add throws if the same type
        // is listed twice with a positive delta.
        sounds.ForEach(x =>
        {
            if (x.delta > 0)
            {
                minRepeatDelays.Add(x.type, 0);
            }
        });
    }

    [System.Serializable]   
    private class SoundSetting
    {
        public SoundType type;
        public float delta;
    }

    public void Play(SoundType type)
    {
        // Logging comes before the mute check, so muted calls are still logged.
        if (soundsLoggingEnabled)
        {
            Debug.Log("Playing sound: " + type);
        }
        
        if (soundMute)
        {
            return;
        }
        
        if (minRepeatDelays.ContainsKey(type))
        {
            // With a delta of 0.2 and a last play at 1.0, a call at 1.1 is skipped and a call at
            // 1.25 plays and stores 1.25. Because the start value is 0, calls before time 0.2 are
            // skipped.
            if (Time.time - minRepeatDelays[type] >= sounds.Find(x => x.type == type).delta)
            {
                soundSettings.GetAudioSource(type).Play();
                minRepeatDelays[type] = Time.time;
            }
        }
        else
        {
            // Only the path without throttling checks for a missing audio source and warns.
            if (soundSettings.GetAudioSource(type))
            {
                soundSettings.GetAudioSource(type).Play();
            }
            else
            {
                Debug.LogWarning("No sound found in SoundSettings for SoundType: \"" + type + "\"");
            }
        }
    }

    public void PlayLoop(SoundType type)
    {
        if (soundMute)
        {
            return;
        }

        soundSettings.GetAudioSource(type).PlayLoop();
    }

    public void StopPlay(SoundType type)
    {
        if (soundMute)
        {
            return;
        }
        
        soundSettings.GetAudioSource(type).Stop();
    }
}
