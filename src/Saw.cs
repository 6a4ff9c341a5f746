/*
 * Moves a rigidbody at a fixed speed on the horizontal plane, bouncing off whatever it hits and
 * playing a sound for each matching layer setting. Init must run before it moves, because
 * FixedUpdate keeps writing the stored velocity.
 */
using UnityEngine;
using UI.ListItems;
using System.Collections.Generic;
using Utilities.Patterns;

public class Saw : MonoBehaviour
{
   [SerializeField] private Rigidbody rb;
   [SerializeField] private float speed = 5f;
   [SerializeField] public UpgradeType type;
   [SerializeField] private Vector2 startDirection;
   [SerializeField] private List<CollisionSound> sounds = new List<CollisionSound>();

   private Vector3 currentVelocity = Vector3.zero;

   public void Init(double speed = 0)
   {
      this.speed = (float) speed; 
      
      // A saw that is already moving keeps its current horizontal heading and only changes speed.
      if(currentVelocity != Vector3.zero)
      {
         var direction = new Vector3(rb.velocity.x, 0, rb.velocity.z).normalized;
         currentVelocity = direction * this.speed;
      }
      else
      {
         startDirection.Normalize();
         // The 2D start direction maps to X and Z, so (3,4) becomes (0.6,0,0.8), and at speed 5
         // that gives (3,0,4).
         currentVelocity = new Vector3(startDirection.x, 0, startDirection.y) * this.speed;
      }
      
   }

   private void FixedUpdate()
   {
      rb.velocity = currentVelocity;
   }

   private void OnCollisionEnter(Collision other)
   {
      var normal = other.contacts[0].normal;

      // True when the saw hits a surface head-on; the normal is then turned by a random angle up
      // to 45 degrees either way, so the saw does not bounce straight back.
      if (currentVelocity.normalized + normal == Vector3.zero) 
      {
         normal = Quaternion.Euler(0f, (UnityEngine.Random.value - 0.5f) * 90f, 0f) * normal;
      }
      
      currentVelocity =  Vector3.Reflect(currentVelocity.normalized, normal).SetY(0).normalized * speed;

      // Every entry whose mask contains the other object's layer plays its own sound, so several
      // sounds can play from one hit.
      sounds.ForEach(x =>
      {
         if (x.mask.InMask(other.gameObject.layer))
         {
            MonoSingleton<SoundsController>.Instance.Play(x.type);
         }
      });
   }

   [System.Serializable]
   private class CollisionSound
   {
      public LayerMask mask;
      public SoundType type;
   }
}
