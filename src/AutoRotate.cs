/*
 * Spins the object about a vertical axis through itself at speed degrees per second.
 */
using UnityEngine;

public class AutoRotate : MonoBehaviour
{
    [SerializeField]
    private float speed;
    private void Update()
    {
        transform.RotateAround(transform.position, Vector3.up, speed * Time.deltaTime);
    }
}
