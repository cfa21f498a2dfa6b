/*
 * Each frame eases the camera's x and y toward its target while keeping its own z; without a
 * target it stays still.
 */
using UnityEngine;

public class CameraFollower : MonoBehaviour
{
    public Transform target;
    public float trackingSpeed = 0.5f;

    void Update()
    {
        if (target)
        {
            transform.position = Vector3.Lerp(transform.position, new Vector3(target.position.x, target.position.y, transform.position.z), trackingSpeed * Time.deltaTime);
        }
    }
}
