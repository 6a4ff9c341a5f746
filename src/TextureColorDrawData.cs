/*
 * Draw settings that read each cell's colours from two textures, using the cell coordinates as
 * pixel coordinates. A missing or unreadable texture yields the default colour, and AllGrassColors
 * then lists only that colour so a material still exists for it. CheckChanges raises nothing, so
 * texture edits show only when the grid is coloured again.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[CreateAssetMenu(fileName = "New Solid Color Draw Data", menuName = "Grass Cut/Draw Settings/Texture Color Draw")]
public class TextureColorDrawData : DrawSettingsData
{
    [SerializeField] private Texture2D mainGrassTexture;
    [SerializeField] private Texture2D particleTexture;

    private Hash128 mainGrassTextureHash;
    private Hash128 particleTextureHash;

    public override Color GrassColor(Vector2Int position)
    {
        if(mainGrassTexture == null || !mainGrassTexture.isReadable)
        {
            return default;
        }
        // Clamps into the texture, e.g. on an 8×8 texture cell (10, -2) reads pixel (7, 0).
        position = new Vector2Int(Mathf.Min(Mathf.Max(position.x, 0), mainGrassTexture.width - 1), Mathf.Min(Mathf.Max(position.y, 0), mainGrassTexture.height - 1));
        return mainGrassTexture.GetPixel(position.x, position.y);
    }

    public override Color ParticleColor(Vector2Int position)
    {
        if (particleTexture == null || !particleTexture.isReadable)
        {
            return default;
        }
        position = new Vector2Int(Mathf.Min(Mathf.Max(position.x, 0), particleTexture.width - 1), Mathf.Min(Mathf.Max(position.y, 0), particleTexture.height - 1));
        return particleTexture.GetPixel(position.x, position.y);
    }

    public override List<Color> AllGrassColors
    {
        get
        {
            if (mainGrassTexture == null || !mainGrassTexture.isReadable)
            {
                return new List<Color> { default };
            }
            // Distinct collapses the pixels to unique colours, giving one material per colour.
            return mainGrassTexture.GetPixels().ToList().Distinct().ToList();
        }
    }

    public override void CheckChanges()
    {
    }
}
