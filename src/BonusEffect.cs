/*
 * Base for bonus effects: subclasses spawn copies through Show and share particles and duration.
 * The configured sound plays through the SoundsController singleton.
 */
using System.Collections.Generic;
using UI.ListItems;
using UnityEngine;
using Utilities.Patterns;

public abstract class BonusEffect : MonoBehaviour {
    [SerializeField]
    protected List<ParticleSystem> particles;

    [SerializeField]
    protected float effectTime;
    [SerializeField]
    private SoundType type;
    public abstract BonusEffect Show(Vector3 position);
    protected void Sound() {
        MonoSingleton<SoundsController>.Instance.Play(type);
    }
}
