/*
 * Draw settings with one grass colour and one particle colour for every cell, ignoring the
 * position. The current fields remember the colours last handed out, and CheckChanges raises the
 * matching change event when an inspector value differs from them, e.g. after mainGrassColor is
 * edited before the next lookup.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "New Solid Color Draw Data", menuName = "Grass Cut/Draw Settings/Solid Color Draw")]
public class SolidColorDrawData : DrawSettingsData
{
    [SerializeField] private Color mainGrassColor;
    [SerializeField] private Color particleColor;

    Color currentMainGrassColor;
    Color currentParticleColor;

    public override Color GrassColor(Vector2Int position)
    {
        if (currentMainGrassColor != mainGrassColor)
        {
            currentMainGrassColor = mainGrassColor;
        }
        return currentMainGrassColor;
    }
    public override Color ParticleColor(Vector2Int position)
    {
        if (currentParticleColor != particleColor)
        {
            currentParticleColor = particleColor;
        }
        return currentParticleColor;
    }

    public override List<Color> AllGrassColors
    {
        get
        {
            // A single-entry list, so the field builds exactly one grass material.
            List<Color> result = new List<Color>();
            result.Add(mainGrassColor);

            return result;
        }
    }

    public override void CheckChanges()
    {
        if (currentMainGrassColor != mainGrassColor)
        {
            TriggerGrassColorChanged(this);
        }
        if (currentParticleColor != particleColor)
        {
            TriggerParticleColorChanged(this);
        }
    }
}
