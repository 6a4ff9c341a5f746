/*
 * Vector3 and Vector2 are structs, so each Set method edits and returns its own copy; the caller's
 * variable stays unchanged unless it assigns the result. InMask tests a single layer's bit in a
 * mask.
 */
using UnityEngine;

/// <summary>
/// Copies of vectors with one component changed, and layer mask membership.
/// </summary>
public static class UnityExtensions
{
    public static Vector3 SetX(this Vector3 vector, float x)
    {
        vector.x = x;
        return vector;
    }

    public static Vector3 SetY(this Vector3 vector, float y)
    {
        vector.y = y;
        return vector;
    }

    public static Vector3 SetZ(this Vector3 vector, float z)
    {
        vector.z = z;
        return vector;
    }

    public static Vector2 SetX(this Vector2 vector, float x)
    {
        vector.x = x;
        return vector;
    }

    public static bool InMask(this LayerMask mask, int layer)
    {
        // For example, layer 3 shifts to value 8, so a mask whose value includes 8 gives true.
        return (mask.value & (1 << layer)) != 0;
    }
}
