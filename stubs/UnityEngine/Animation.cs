// Stand-in for Unity's animation classes: not part of the tools.
using System.Linq;

namespace UnityEngine
{
    /// <summary>Loaded from an .anim file, named by its m_Name.</summary>
    public class AnimationClip : Object
    {
    }

    /// <summary>Loaded from a .controller file: its clips are the guids of its m_Motion lines.</summary>
    public class RuntimeAnimatorController : Object
    {
        internal string[] m_clipGuids = new string[0];

        public AnimationClip[] animationClips
        {
            get { return m_clipGuids.Select(g => Assets.LoadByGuid(g, typeof(AnimationClip)) as AnimationClip).Where(c => c != null).ToArray(); }
        }
    }

    public class AnimatorOverrideController : RuntimeAnimatorController
    {
        public RuntimeAnimatorController runtimeAnimatorController { get; set; }

        /// <summary>One pair for each distinct clip of the controller, overridden by none.</summary>
        public AnimationClipPair[] clips
        {
            get
            {
                if (runtimeAnimatorController == null)
                    return new AnimationClipPair[0];
                return runtimeAnimatorController.animationClips.Distinct().Select(c => new AnimationClipPair { originalClip = c }).ToArray();
            }
        }
    }

    public class AnimationClipPair
    {
        public AnimationClip originalClip;
    }

    public class Animator : Component
    {
        public RuntimeAnimatorController runtimeAnimatorController
        {
            get { return GetAsset<RuntimeAnimatorController>("runtimeAnimatorController"); }
        }
    }

    /// <summary>"clip:" holds the default clip's guid, "clips:" the guids of all its clips.</summary>
    public class Animation : Component
    {
        public AnimationClip clip
        {
            get { return GetAsset<AnimationClip>("clip"); }
            set { SetAsset("clip", value); }
        }

        public void AddClip(AnimationClip clip, string newName)
        {
            string guid = Assets.GuidOf(Assets.PathOf(clip));
            Set("clips", GetList("clips").Contains(guid) ? Get("clips") : string.Join(", ", GetList("clips").Concat(new[] { guid })));
        }
    }
}
