// Stand-in for the Spine runtime (Spine, Spine.Unity): a skeleton graphic keeps the animation names
// it is asked to play, so a check can read them. Nothing is drawn.
using System.Collections.Generic;
using UnityEngine;

namespace Spine
{
    public class Animation
    {
        public string name;
        public Animation(string name) { this.name = name; }
    }

    public class SkeletonData
    {
        public List<Animation> animations = new List<Animation>();
    }

    public class AnimationState
    {
        /// <summary>Stand-in only: the animation playing on track 0 and those queued after it.</summary>
        public string Current;
        public readonly List<string> Queued = new List<string>();

        public void SetAnimation(int trackIndex, string animationName, bool loop)
        {
            Current = animationName;
            Queued.Clear();
        }
        public void AddAnimation(int trackIndex, string animationName, bool loop, float delay) => Queued.Add(animationName);
        public void ClearTracks()
        {
            Current = null;
            Queued.Clear();
        }
        public void SetEmptyAnimations(float mixDuration) => ClearTracks();
    }
}

namespace Spine.Unity
{
    public class SkeletonDataAsset : ScriptableObject
    {
        public SkeletonData skeletonData = new SkeletonData();
        public SkeletonData GetSkeletonData(bool quiet) => skeletonData;
    }

    public class SkeletonGraphic : MonoBehaviour
    {
        public SkeletonDataAsset skeletonDataAsset;
        public Spine.AnimationState AnimationState { get; } = new Spine.AnimationState();
    }
}

namespace UnityEngine
{
    public class ScriptableObject : Object { }
}
