/*
 * Builds and owns a centred grid of grass blades, recolours them from the stage's draw settings
 * and lets the player cut them by dragging. GenerateNewStage must run before GenerateGrass, since
 * colouring reads the current stage settings. Blades are stored x-major, so cell (x, y) sits at
 * index x × size.y + y, which the recolouring relies on. Cuts of any type are forwarded through
 * GrassCut, and saw cuts are also timed for CutsFromDronesPerSecond.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Sirenix.OdinInspector;

[ExecuteInEditMode]
public class GrassField : MonoBehaviour
{
    [SerializeField, Required] private Camera gameCamera;
    [SerializeField] private LayerMask grassLayer;
    [SerializeField] private Vector2Int size;
    [SerializeField] private Vector2 offset;
    [SerializeField] private bool randomAngle;
    [SerializeField] private LayerMask groundLayer;
    [Header("Player Cut Settings")]
    [SerializeField] private float sphereSize = 1;

    [SerializeField] private bool CheckUpdateGrassColor = false;

    private StageSettings currentStageSettings;

    private Vector3 lastPoint = Vector3.zero;

    private List<float> dronesCutTimesAnalysisData = new List<float>();

    public event Action<Grass, Grass.GrassCutType> GrassCut;

    private enum ChangeGrassColorType
    {
        All,
        Grass,
        Particle
    }

    public int GrassesCount
    {
        get
        {
            return grasses.Count;
        }
    }

    /// <summary>
    /// In play mode blades are destroyed and the list emptied, with a destroy particle for every
    /// third blade when visual is set; in edit mode children are removed at end of frame with
    /// DestroyImmediate, as Object.Destroy is not allowed outside play mode.
    /// </summary>
    private void ClearGrass(bool visual = false)
    {
        if (Application.isPlaying)
        {
            dronesCutTimesAnalysisData.Clear();
            int index = 0;
            grasses.ForEach(x =>
            {
                if(visual && index % 3 == 0)
                {
                    x.VisualDestroy();
                }
                UnityEngine.Object.Destroy(x.gameObject);
                index++;
            });
            grasses.Clear();
        }
        else
        {
            foreach (Transform child in transform)
            {
                StartCoroutine(DestroyEndOfFrame(child.gameObject));
            }
        }
    }
    private List<Grass> grasses = new List<Grass>();

    public void SetGrowSpeedMultiplier(float multiplier)
    {
        grasses.ForEach(x =>
        {
            if (x != null)
            {
                x.GrowSpeedScale = multiplier;
            }
        });
    }

    public void CutRandomGrass(int count = 1)
    {
        // Shuffles the cuttable blades and cuts up to count of them as finger cuts; with fewer
        // available, all of them are cut.
        grasses.Where(x => x.CanCut).OrderBy(x => UnityEngine.Random.value).Take(count).ToList().ForEach(x =>
        {
            x.Cut(Grass.GrassCutType.Finger);
        });
    }

    public void SetAllGrassesGrowSpeed(double speed)
    {
        // The value goes to each blade's SetTimeGrow, so it is a regrowth duration in seconds
        // rather than a rate.
        grasses.ForEach(x => x.SetTimeGrow(speed));
    }

    public void GenerateNewStage(StageSettings newStageSettings, Grass grassPrefab)
    {
        // Unsubscribes from the old settings so a previous asset cannot recolour this field, and the
        // same settings given again are not subscribed twice.
        if(currentStageSettings != null)
        {
            currentStageSettings.drawSettings.GrassColorChanged -= OnGrassColorUpdated;
            currentStageSettings.drawSettings.ParticleColorChanged -= OnParticlesColorUpdated;
        }

        currentStageSettings = newStageSettings;
        currentStageSettings.drawSettings.GrassColorChanged += OnGrassColorUpdated;
        currentStageSettings.drawSettings.ParticleColorChanged += OnParticlesColorUpdated;

        GenerateGrass(grassPrefab);
    }

    public void GenerateGrass(Grass prefab)
    {
        ClearGrass(true);
        // Centres the grid, e.g. size 10 with offset 1 puts the first blade at -4.5 and the last at
        // 4.5.
        Vector2 worldSize = -Vector2.Scale((Vector2)size - Vector2.one, offset) / 2;

        for (int x = 0; x < size.x; x++)
        {
            for (int y = 0; y < size.y; y++)
            {
                Vector2 position = Vector2.Scale(offset, new Vector2(x, y));
                position += worldSize;

                var grass = Instantiate(prefab, transform);
                grass.transform.localPosition = new Vector3(position.x, 0, position.y);
                // Init receives the world position after the local one is set, and the blade
                // regrows to it.
                grass.Init(grass.transform.position, (cutGrass, cutType) =>
                {
                    if(cutType == Grass.GrassCutType.Saw)
                    {
                        dronesCutTimesAnalysisData.Add(Time.time);
                    }
                    GrassCut?.Invoke(cutGrass, cutType);
                });
                if (randomAngle)
                {
                    var angles = grass.transform.localRotation.eulerAngles;
                    // Random spin about the local Z axis, keeping the prefab's X and Y angles.
                    angles = new Vector3(angles.x, angles.y, 360 * UnityEngine.Random.value);
                    grass.transform.localRotation = Quaternion.Euler(angles);
                }
                grasses.Add(grass);
            }
        }
        UpdateGrassesColor(currentStageSettings.drawSettings, ChangeGrassColorType.All);
    }

    private IEnumerator DestroyEndOfFrame(GameObject go)
    {
        yield return new WaitForEndOfFrame();
        DestroyImmediate(go);
    }

    public float CutsFromDronesPerSecond
    {
        get
        {
            // Reading trims saw-cut times older than one second, so the count is cuts made in the
            // last second.
            dronesCutTimesAnalysisData.RemoveAll(x => x < Time.time - 1);
            return dronesCutTimesAnalysisData.Count;
        }
    }

    private void Update()
    {
        if (Input.GetMouseButton(0))
        {
            RaycastHit hit;
            // Ray against the ground layer only, up to 100 units; a miss leaves lastPoint and the
            // pressed state unchanged.
            if (Physics.Raycast(gameCamera.ScreenPointToRay(Input.mousePosition), out hit, 100, groundLayer))
            {
                Vector3 currentPoint = hit.point;
                
                // The first hit of a press only sets the start point; later frames sweep a sphere
                // of sphereSize from the previous to the current point, so a fast swipe cuts every
                // blade along the path.
                if(pressed == false)
                {
                    pressed = true;
                }
                else
                {
                    Physics.SphereCastAll(lastPoint, sphereSize, (currentPoint - lastPoint).normalized, Vector3.Distance(lastPoint, currentPoint), grassLayer).ToList().ForEach(x =>
                    {
                        var grass = x.collider.gameObject.GetComponent<Grass>();
                        if (grass != null)
                        {
                            grass.Cut(Grass.GrassCutType.Finger);
                        }
                    });
                }
                lastPoint = currentPoint;
            }
        }
        else
        {
            pressed = false;
        }
    }
    private bool pressed = false;

    private void OnGrassColorUpdated(DrawSettingsData data)
    {
        UpdateGrassesColor(data, ChangeGrassColorType.Grass);
    }
    private void OnParticlesColorUpdated(DrawSettingsData data)
    {
        UpdateGrassesColor(data, ChangeGrassColorType.Particle);
    }
    private void UpdateGrassesColor(DrawSettingsData drawData, ChangeGrassColorType type)
    {
        if (grasses.Count < 1)
        {
            return;
        }
        

        // One material is cloned per distinct grass colour from the first blade's shared material,
        // so blades of one colour share it; GrassColor must return a colour listed in
        // AllGrassColors or the dictionary lookup throws.
        Dictionary<Color, Material> materials = new Dictionary<Color, Material>();

        if(type == ChangeGrassColorType.All || type == ChangeGrassColorType.Grass)
        {
            drawData.AllGrassColors.ForEach(x =>
            {
                var material = Material.Instantiate(grasses.First().MeshRenderer.sharedMaterial);
                material.color = x;
                materials.Add(x, material);
            });
        }


        for (int x = 0; x < size.x; x++)
        {
            for (int y = 0; y < size.y; y++)
            {
                // Matches the x-major order in which GenerateGrass added blades.
                int grassIndex = x * (size.y) + y;
                if (type == ChangeGrassColorType.All || type == ChangeGrassColorType.Grass)
                {
                    grasses[grassIndex].UpdateColor(materials[drawData.GrassColor(new Vector2Int(x, y))]);
                }
                if (type == ChangeGrassColorType.All || type == ChangeGrassColorType.Particle)
                {
                    grasses[grassIndex].UpdateParticleColor(drawData.ParticleColor(new Vector2Int(x, y)));
                }
            }
        }
        // Polls the settings for inspector edits after a recolour, which may raise the change
        // events and recolour again.
        if (CheckUpdateGrassColor && currentStageSettings != null && currentStageSettings.drawSettings != null)
            currentStageSettings.drawSettings.CheckChanges();
    }

    public float ClearPercent
    {
        get
        {
            // Share of blades still regrowing below the cut threshold, e.g. 25 of 100 gives 0.25;
            // with no blades this is 0/0, which is NaN in float.
            return (float)grasses.Where(x => !x.CanCut).Count() / grasses.Count;
        }
    }
}
