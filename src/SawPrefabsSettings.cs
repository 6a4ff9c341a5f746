/*
 * An asset listing, for each stage, the Saw prefabs that belong to it.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu]
public class SawPrefabsSettings : ScriptableObject
{
    [System.Serializable]
    public class PrefabsSetForStage
    {
        public List<Saw> sawsOnStage;
    }
    
    
    public List<PrefabsSetForStage> prefabsSetForStages;
}
