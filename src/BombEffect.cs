/*
 * Grows the sphere collider uniformly from zero to sphereSize along changeSizeCurve over
 * effectTime seconds, then destroys itself.
 */
using Sirenix.OdinInspector;
using UnityEngine;

public class BombEffect : BonusEffect {
    
    [SerializeField,Required]
    private Transform collider;

    [SerializeField]
    private float sphereSize;
    
    [SerializeField]
    private AnimationCurve changeSizeCurve;

    float timer = 0;
    void Start()
    {
        // A zero duration would divide by zero below, so 0.1 s is used.
        effectTime = effectTime != 0 ? effectTime : 0.1f;
    }

    void FixedUpdate() {
        timer += Time.deltaTime;
        // Clamping caps percentOfTime at 1, so the last step uses the curve's end value before
        // destroying.
        timer = Mathf.Min(timer, effectTime);
        float percentOfTime = timer / effectTime;
        collider.localScale = Vector3.one * Mathf.Lerp(0, sphereSize, changeSizeCurve.Evaluate(percentOfTime));
        if (percentOfTime >= 1) {
            Destroy(gameObject);
        }
    }

    public override BonusEffect Show(Vector3 position) {
        Sound();
        var newEffect = Instantiate(this);
        newEffect.transform.position = position;
        return newEffect;
    }
}
