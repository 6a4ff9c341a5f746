/*
 * Spawns at most one Saw per UpgradeType from the prefab set of a given stage, parented to this
 * object. Each Saw gets a random point inside a box of size spawnSize around spawnOffset. The list
 * of spawned drones is used to update their speed through Init and to destroy them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class DronesContainer : MonoBehaviour
{
    [SerializeField] private SawPrefabsSettings dronesPrefabs;
	[SerializeField] private Vector3 spawnOffset;
	[SerializeField] private Vector3 spawnSize;
    /// <summary>
    /// Each axis takes a random value in [-0.5, 0.5] times the box size; it is assigned to the
    /// world position, so spawnOffset is in world space.
    /// </summary>
    private Vector3 NewSawPosition => spawnOffset + Vector3.Scale(spawnSize, new Vector3(UnityEngine.Random.value - 0.5f, UnityEngine.Random.value - 0.5f, UnityEngine.Random.value - 0.5f));

    private List<Saw> drones = new List<Saw>();

    public Saw CreateDrone(UpgradeType type, double defaultSpeed = 1, int currentStage = 0)
    {
        if (drones.Exists(x => x.type == type) == true)
        {
            Debug.LogWarning($"[DronesContainer - CreateDrone] Drone prefab {type} already create.");
            return null;
        }

        // currentStage must be a valid index into prefabsSetForStages.
        Saw sawPrefab = dronesPrefabs.prefabsSetForStages[currentStage].sawsOnStage.Find(x => x.type == type);
        if (sawPrefab == null)
        {
            Debug.LogError($"[DronesContainer - CreateDrone] Drone prefab {type} not found.");
            return null;
        }

        Saw drone = Instantiate(sawPrefab, transform);
        drone.transform.position = NewSawPosition;
        drone.Init(defaultSpeed);
        drones.Add(drone);

        return drone;
    }

    /// <summary>
    /// Destroy takes effect later in the frame, but the list is emptied at once.
    /// </summary>
    public void ClearAll() { drones.ForEach(x => { Destroy(x.gameObject); }); drones.Clear(); }

    public void SetDroneParameters(UpgradeType type, double value, bool create = true)
    {
        Saw drone = drones.Find(x => x.type == type);
        if (drone == null)
        {
            if (create == false) { Debug.LogError($"[DronesContainer - SetDroneParameters] Drone {type} not created."); }
            else { CreateDrone(type, value); }
            return;
        }

        drone.Init(value);
    }
    /// <summary>
    /// Drones that were not created are not affected.
    /// </summary>
    public void SetAllDronesParameters(double value) { drones.ForEach(x => { x.Init(value); }); }
}
