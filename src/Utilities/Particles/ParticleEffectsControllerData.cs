using System;
using System.Collections.Generic;
using UnityEngine;

namespace Utilities.Particles
{
    /// <summary>
    /// The particle system prefabs that GrassFieldParticleController spawns, found by their object's name.
    /// </summary>
    [CreateAssetMenu(fileName = "New Particle Effects Data", menuName = "Grass Cut/Particle Effects Data")]
    public class ParticleEffectsControllerData : ScriptableObject
    {
        [Serializable]
        public class ParticleEffect
        {
            public ParticleSystem system;
        }

        public List<ParticleEffect> DefaultParticles = new List<ParticleEffect>();
    }
}
