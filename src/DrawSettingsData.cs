/*
 * Base asset that maps a grid cell to a grass colour and a particle colour and lists the grass
 * colours in use. Subclasses fire the two change events through the protected trigger methods,
 * since C# lets only the declaring class invoke an event.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public abstract class DrawSettingsData : ScriptableObject
{
    public abstract Color GrassColor(Vector2Int position);
    public abstract Color ParticleColor(Vector2Int position);
    public abstract List<Color> AllGrassColors { get; }

    public abstract void CheckChanges();

    public event Action<DrawSettingsData> GrassColorChanged;
    public event Action<DrawSettingsData> ParticleColorChanged;

    protected void TriggerGrassColorChanged(DrawSettingsData target)
    {
        GrassColorChanged?.Invoke(target);
    }
    protected void TriggerParticleColorChanged(DrawSettingsData target)
    {
        ParticleColorChanged?.Invoke(target);
    }
}
