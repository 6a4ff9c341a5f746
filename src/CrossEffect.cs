/*
 * Stretches every listed collider along its local X from zero to sphereSize, following
 * changeSizeCurve over effectTime seconds. Y and Z stay untouched, and the object then destroys
 * itself.
 */
using Sirenix.OdinInspector;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class CrossEffect : BonusEffect {
    
    [SerializeField]
    private List<Transform> colliders;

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
        timer = Mathf.Min(timer, effectTime);
        float percentOfTime = timer / effectTime;
        colliders.ForEach(x => {
            x.localScale = x.localScale.SetX(Mathf.Lerp(0, sphereSize, changeSizeCurve.Evaluate(percentOfTime)));
        });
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
