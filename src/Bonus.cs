/*
 * A physics pickup that scales along sizeByLifetime and disappears after lifeTime seconds unless
 * tapped. Each physics step caps its speed and turns upward motion downward. A tap gives a haptic
 * pulse, spawns effectPrefab's effect at the pickup's position and removes the pickup.
 */
using Sirenix.OdinInspector;
using UI.ListItems;
using UnityEngine;
using Utilities.Patterns;

[RequireComponent(typeof(Rigidbody))]
public class Bonus : MonoBehaviour
{
    /// <summary>
    /// Falls back to GetComponent when the serialized reference is unset.
    /// </summary>
    public Rigidbody RB {
        get {
            if (rb == null) {
                rb = GetComponent<Rigidbody>();
            }
            return rb;
        }
    }


    [SerializeField, Required]
    private BonusEffect effectPrefab;

    [SerializeField, Required]
    private Rigidbody rb;

    [SerializeField]
    private AnimationCurve sizeByLifetime;
    [SerializeField]
    private float lifeTime = 4;

    [SerializeField]
    private float maxSpeed = 5;

    float timer = 0;
    void Start()
    {
        
    }

    void Update()
    {
        timer += Time.deltaTime;
        timer = Mathf.Min(timer, lifeTime);
        float percentOfLifeTime = timer / lifeTime;
        // sizeByLifetime is sampled on 0..1 of the lifetime, so its values are absolute scales.
        transform.localScale = Vector3.one * sizeByLifetime.Evaluate(percentOfLifeTime);
        if (percentOfLifeTime >= 1) {
            Destroy(gameObject);
        }
    }
    private void FixedUpdate() {
        if (RB.velocity.magnitude > maxSpeed) {
            RB.velocity = RB.velocity.normalized * maxSpeed;
        }
        // Runs after the speed cap, so (0, 8, 0) with maxSpeed 5 becomes (0, 5, 0), then (0, -5,
        // 0).
        if (RB.velocity.y > 0) {
            RB.velocity = RB.velocity.SetY(-RB.velocity.y);
        }
    }
    private void OnMouseDown() {
        iOSHapticFeedback.Instance.Trigger(iOSHapticFeedback.iOSFeedbackType.ImpactMedium);
        Activate();
    }


    public void Activate() {
        effectPrefab.Show(transform.position);
        Destroy(gameObject);
    }
}
