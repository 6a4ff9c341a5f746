/*
 * Runs a two-phase bonus effect over effectTime seconds, advanced in fixed steps, then destroys
 * itself. First the line colliders stretch along X while two particle systems play; past the
 * fullLineTime fraction, the sphere collider grows and a third particle system starts.
 */
using Sirenix.OdinInspector;
using System.Collections.Generic;
using UnityEngine;

public class BigBangEffect : BonusEffect
{
    [SerializeField]
    private List<Transform> linesColliders;
    [SerializeField]
    private Transform sphereCollider;

    [SerializeField]
    private float sphereSize;
    [SerializeField]
    private float linesSize;

    [SerializeField]
    float fullLineTime = 0.5f;

    [SerializeField]
    private AnimationCurve changeSizeCurve;

    float timer = 0;
    void Start()
    {
        // A zero duration would divide by zero below, so 0.1 s is used instead.
        effectTime = effectTime != 0 ? effectTime : 0.1f;
    }

    void FixedUpdate() {
        // True only on the first step, before any time has built up; particles must hold at least
        // three entries.
        if (timer == 0) {
            particles[0].gameObject.SetActive(true);
            particles[1].gameObject.SetActive(true);
        }
        timer += Time.deltaTime;
        timer = Mathf.Min(timer, effectTime);
        float percentOfTime = timer / effectTime;
        // fullLineTime is a fraction of the whole effect, not seconds, and each phase remaps its
        // share to 0..1 for the curve.
        if (percentOfTime <= fullLineTime) {
            linesColliders.ForEach(x => {
                x.localScale = x.localScale.SetX(Mathf.Lerp(0, linesSize, changeSizeCurve.Evaluate(percentOfTime / fullLineTime)));
            });
        } else {
            if (!particles[2].gameObject.activeSelf) {
                particles[2].gameObject.SetActive(true);
            }
            // With fullLineTime 0.5 and percentOfTime 0.75, the curve input is (0.75 - 0.5) / 0.5
            // = 0.5.
            sphereCollider.localScale = Vector3.one * Mathf.Lerp(0, sphereSize, changeSizeCurve.Evaluate((percentOfTime - fullLineTime) / (1 - fullLineTime)));
        }
        if (percentOfTime >= 1) {
            Destroy(gameObject);
        }
    }

    public override BonusEffect Show(Vector3 position) {
        Sound();
        // Called on the prefab, so the copy is the one that runs and self-destroys.
        var newEffect = Instantiate(this);
        newEffect.transform.position = position;
        return newEffect;
    }
}
