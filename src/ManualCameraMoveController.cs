using UnityEngine;

public class ManualCameraMoveController : MonoBehaviour
{
    public CameraFollower CameraFollower;

    /// <summary>Makes the follower follow the lesson's balls; with force it is there at once.</summary>
    public void ApplyMove(TrackPlayController lesson, bool force)
    {
        CameraFollower.target = lesson.FireAndIce.IceCenter ? lesson.FireAndIce.Ice.transform : lesson.FireAndIce.Fire.transform;
        if (force)
        {
            var target = CameraFollower.target.position;
            CameraFollower.transform.position = new Vector3(target.x, target.y, CameraFollower.transform.position.z);
        }
    }
}
