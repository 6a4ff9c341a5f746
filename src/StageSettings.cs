/*
 * Serializable per-stage data: draw settings, a multiplier and the stage's field object.
 */
using System;
using UnityEngine;

[Serializable]
public class StageSettings
{
    public DrawSettingsData drawSettings;
    public float stageMultiplier;
    public GameObject fieldGameObject;
}
