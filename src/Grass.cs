/*
 * A grass blade that can be cut and then regrows. A cut reports to the callback given in Init,
 * spawns a destroy particle, drops the blade modelSize below its target position and raises it
 * back along growCurve over timeForGrow seconds scaled by GrowSpeedScale. The blade counts as
 * cuttable again once regrowth passes canCutDelta, so a half-grown blade can be cut and restarted.
 */
using System;
using System.Collections;
using Sirenix.OdinInspector;
using UnityEngine;
using Utilities.Patterns;

public class Grass : MonoBehaviour
{
    [SerializeField, Range(0, 1), Required] private float canCutDelta = 0.5f;
    [SerializeField, Required] private AnimationCurve growCurve;
    [SerializeField, Required] private MeshRenderer meshRenderer;
    [SerializeField, Required] private MeshFilter filter;
    [SerializeField] private string destroyParticleName = "GrassDestroyParticle";

    [SerializeField] private Color particleColor;

    public enum GrassCutType
    {
        Finger,
        Saw,
        BombBonus
    }

    private Action<Grass, GrassCutType> onGrassCut;
    private Transform grassTransform;


    private double timeForGrow = 10;
    private float modelSize = 1.172366f;
    private Coroutine growCoroutine;
    private Vector3 targetPosition;

    [ReadOnly] private float growDelta = 1;

    private float growSpeedScale = 1f;


    public MeshRenderer MeshRenderer => meshRenderer;
    /// <summary>
    /// E.g. with timeForGrow 10, canCutDelta 0.5 and speed scale 1, a cut blade can be cut again
    /// after 5 s.
    /// </summary>
    public bool CanCut => growCoroutine == null || growDelta > canCutDelta;
    public Vector3 TargetPosition => targetPosition;
    public float GrowSpeedScale { get => growSpeedScale; set => growSpeedScale = value; }

    private void Awake()
    {
        grassTransform = transform;
    }
    public void Init(Vector3 position, Action<Grass, GrassCutType> onGrassCut)
    {
        targetPosition = position;
        this.onGrassCut = onGrassCut;
    }

    public void UpdateColor(Material grassMaterial)
    {
        meshRenderer.material = grassMaterial;
    }
    public void UpdateParticleColor(Color particleColor)
    {
        this.particleColor = particleColor;
    }

    public void SetTimeGrow(double newTime)
    {
        timeForGrow = newTime;
    }

    private IEnumerator HideAndGrowRoutine(float time)
    {
        float timer = 0;
        var startPosition = targetPosition + Vector3.down * modelSize;
        while (timer < time)
        {
            // Clamping to time makes the last step land exactly on growDelta 1 and the target
            // position; a GrowSpeedScale of 0 holds the blade where it is.
            timer = Mathf.Min(timer + Time.deltaTime * growSpeedScale, time);
            growDelta = timer / time;
            grassTransform.position = Vector3.Lerp(startPosition, targetPosition, growCurve.Evaluate(growDelta));
            yield return null;
        }
        growCoroutine = null;
    }
    public void HideAndGrow()
    {
        if (!CanCut)
            return;

        // Cutting mid-growth stops the running regrowth so two routines never move the blade at
        // once.
        if(growCoroutine != null)
        {
            StopCoroutine(growCoroutine);
            growCoroutine = null;
        }

        VisualDestroy();

        growDelta = 0;
        growCoroutine = StartCoroutine(HideAndGrowRoutine((float)timeForGrow));
    }

    public void VisualDestroy()
    {
        MonoSingleton<GrassFieldParticleController>.Instance.SpawnDestroyGrassParticle(destroyParticleName, transform.position, 10, particleColor);
    }

    private void OnTriggerEnter(Collider other)
    {
        // Saw and BusterEffects layers map to their cut types; any other layer does nothing.
        if(other.gameObject.layer == LayerMask.NameToLayer("Saw"))
        {
            Cut(GrassCutType.Saw);
            return;
        }
        if(other.gameObject.layer == LayerMask.NameToLayer("BusterEffects"))
        {
            Cut(GrassCutType.BombBonus);
        }
    }

    public void Cut(GrassCutType cutType)
    {
        if (!CanCut)
            return;

        // The callback runs before the blade is hidden, while CanCut still reports the uncut
        // state.
        onGrassCut?.Invoke(this, cutType);
        HideAndGrow();
    }
}
