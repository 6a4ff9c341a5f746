/*
 * Schedules and launches bonus pickups. Init stores the stage and gives each entry allowed at that
 * stage a random next drop time. Trigger picks one due entry at random, spawns it with a random
 * sideways-and-up velocity, then reschedules. Entries above the stage keep nextDrop at -1 and are
 * never due.
 */
using System;
using System.Collections.Generic;
using Sirenix.OdinInspector;
using UI.ListItems;
using UnityEngine;
using Utilities.Patterns;

public class BonusesController : MonoBehaviour
{
    [Serializable]
    public class BonusSettings
    {
        public Bonus prefab;
        public int requiredStage;
        public float minTimeDelay = 1f;
        public float maxTimeDelay = 2f;
        public float firstView = 0.1f;
        [HideInInspector]
        public float nextDrop = -1f;
    }

    [SerializeField]
    private List<BonusSettings> prefabs;

    [SerializeField]
    private Vector3 spawnOffset;
    [SerializeField]
    private SoundSettings SS;

    [FoldoutGroup("Test")]
    [SerializeField]
    private Vector3 testSpawnPosition;
    [SerializeField]
    private float upPower = 5;
    [SerializeField]
    private float sidePower = 1;
    [FoldoutGroup("Test")]
    [SerializeField]
    private Vector3 testSpawnVelocity;

    int stageNumber = -1;

    public event Action<Bonus> BonusSpawned;
    public void Init(int stageNumber) {
        this.stageNumber = stageNumber;

        CalculateNextDrop();
    }

    private void CalculateNextDrop() {
        prefabs.ForEach(x => {
            if (x.requiredStage <= stageNumber) {
                // A delay with min 1, max 2 and random value 0.25 gives 1.25 s from now.
                x.nextDrop = Time.time + Mathf.Lerp(
                    x.minTimeDelay,
                    x.maxTimeDelay,
                    UnityEngine.Random.value);
            }
        });
    }

    public void Trigger(Vector3 position) {
        var currentTriggers = prefabs.FindAll(x => x.nextDrop > 0 && x.nextDrop <= Time.time);
        if (currentTriggers.Count < 1) {
            return;
        }
        var i = UnityEngine.Random.Range(0, currentTriggers.Count);
        MonoSingleton<SoundsController>.Instance.Play(SoundType.SpawnBonus);
        Spawn(currentTriggers[i], position, upPower, sidePower);
        // Every eligible entry is rescheduled, not only the spawned one, so no other entry is due
        // on the next call.
        CalculateNextDrop();
    }


    [FoldoutGroup("Test")]
    [Button("Test Spawn Bonus")]
    private void TestSpawn() {
        Spawn(prefabs[0], testSpawnPosition, upPower, sidePower);
    }

    public void Spawn(BonusSettings currentBonus, Vector3 position, float upPower, float sidePower) {
        // Returns when there is no list, or when it is empty and Init has not run.
        if (prefabs == null || (prefabs.Count < 1 && stageNumber == -1)) {
            return;
        }
        var newBonus = Instantiate(currentBonus.prefab);
        var angle = UnityEngine.Random.value * Mathf.PI * 2;
        // Angle 0 with sidePower 1 and upPower 5 gives (1, 5, 0); the parameters shadow the
        // fields.
        var shootDirection = new Vector3(Mathf.Cos(angle), 0, Mathf.Sin(angle)) * sidePower + Vector3.up * upPower;
        newBonus.transform.position = position + spawnOffset;
        newBonus.RB.velocity = shootDirection;
        if (BonusSpawned != null) {
            BonusSpawned(newBonus);
        }
    }
}
