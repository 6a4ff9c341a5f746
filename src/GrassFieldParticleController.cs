/*
 * Emits bursts of particles at world points, keeping one particle system per string ID that is
 * created the first time that ID is requested and reused on every later call. The public method
 * finds or builds a container for the ID, moves it to the given point, then emits either with a
 * caller colour or with the prefab's own start colour. Each container holds an instance taken
 * through the object pool, parents it under this controller and remembers its original start
 * colour.
 */
using System.Collections.Generic;
using Sirenix.OdinInspector;
using UnityEngine;
using Utilities.Particles;
using Utilities.Patterns;

public class GrassFieldParticleController : MonoSingleton<GrassFieldParticleController>
{
    [SerializeField, FoldoutGroup("References")]
    private ParticleEffectsControllerData data;
    /// <summary>
    /// Keyed by the name of the particle system's GameObject; each entry lasts for the life of the
    /// controller.
    /// </summary>
    private Dictionary<string, ParticleContainer> currentFieldParticles;
    private Transform controllerTransform;

    protected override void Awake()
    {
        base.Awake();
        controllerTransform = transform;
        currentFieldParticles = new Dictionary<string, ParticleContainer>();
    }

    private ParticleSystem GetParticleSystem(string id)
    {
        return data.DefaultParticles.Find(x => x.system.gameObject.name == id).system;
    }

    public void SpawnDestroyGrassParticle(string particleSystemID, Vector3 point, int amount)
    {
        // Color.clear marks "no colour", so this overload emits with the prefab's default start
        // colour.
        SpawnDestroyGrassParticle(particleSystemID, point, amount, Color.clear);
    }
    
    public void SpawnDestroyGrassParticle(string particleSystemID, Vector3 point, int amount, Color color)
    {
        ParticleContainer container;
        // The first call for an ID builds and caches a container; later calls reuse it.
        if (currentFieldParticles.ContainsKey(particleSystemID))
        {
            container = currentFieldParticles[particleSystemID];
        }
        else
        {
            container = new ParticleContainer(GetParticleSystem(particleSystemID), controllerTransform);
            currentFieldParticles.Add(particleSystemID, container);
        }

        container.Position = point;
        
        // A caller who passes Color.clear explicitly gets the default colour too, for example
        // (0,0,0,0) goes to the plain Emit path.
        if (color != Color.clear)
        {
            container.Emit(amount, color);
            return;
        }

        container.Emit(amount);
    }

    private class ParticleContainer : System.IDisposable
    {
        private readonly ParticleSystem particleSystem;
        private readonly Transform transform;
        /// <summary>
        /// Changes made through this module change the particle system's start colour for all later
        /// emissions.
        /// </summary>
        private ParticleSystem.MainModule main;
        private readonly ParticleSystem.MinMaxGradient defaultColor;
        public Vector3 Position { get => transform.position; set => transform.position = value; }
        
        public void Emit(int amount)
        {
            // Restores the start colour that an earlier coloured emission may have changed.
            main.startColor = defaultColor;
            particleSystem.Emit(amount);
        }
        
        public void Emit(int amount, Color color)
        {
            main.startColor = color;
            particleSystem.Emit(amount);
        }

        public ParticleContainer(ParticleSystem particleSystemPrefab, Transform parent)
        {
            particleSystem = Utilities.ObjectPool.PullOrCreate(particleSystemPrefab);
            main = particleSystem.main;
            // Read once, before any coloured emission, so it holds the prefab's own start colour
            // to restore later.
            defaultColor = main.startColor;
            transform = particleSystem.transform;
            transform.SetParent(parent);
        }

        public void Dispose()
        {
            Utilities.ObjectPool.Push(particleSystem);
        }
    }
}
