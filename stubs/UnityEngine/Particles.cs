// Stand-in for Unity's particle system and its renderer: not part of the tools.

namespace UnityEngine
{
    public enum ParticleSystemScalingMode { Hierarchy, Local, Shape }

    public class ParticleSystem : Component
    {
        public ParticleSystemScalingMode scalingMode
        {
            get { return GetEnum("scalingMode", ParticleSystemScalingMode.Local); }
            set { Set("scalingMode", value.ToString()); }
        }

        public SubEmittersModule subEmitters { get { return new SubEmittersModule(this); } }

        /// <summary>
        /// "subEmittersEnabled: 0/1" and "subEmitters:" listing the sub-emitters' objects by
        /// hierarchy path within the same file.
        /// </summary>
        public struct SubEmittersModule
        {
            readonly ParticleSystem m_system;

            internal SubEmittersModule(ParticleSystem system) { m_system = system; }

            /// <summary>
            /// enabled has only a getter in this stub, unlike Unity, where the module's enabled
            /// property can also be set.
            /// </summary>
            public bool enabled { get { return m_system.GetBool("subEmittersEnabled", false); } }

            public int subEmittersCount { get { return m_system.GetList("subEmitters").Length; } }

            public ParticleSystem GetSubEmitterSystem(int index)
            {
                GameObject go = m_system.m_go.FindInHierarchy(m_system.GetList("subEmitters")[index]);
                return go == null ? null : go.GetComponent<ParticleSystem>();
            }
        }
    }

    public class ParticleSystemRenderer : Renderer
    {
        public Material trailMaterial { get { return GetAsset<Material>("trailMaterial"); } }

        /// <summary>"meshes:" lists the mesh guids.</summary>
        public int meshCount { get { return GetList("meshes").Length; } }

        public int GetMeshes(Mesh[] meshes)
        {
            Mesh[] own = GetAssets<Mesh>("meshes");
            int count = System.Math.Min(own.Length, meshes.Length);
            System.Array.Copy(own, meshes, count);
            return count;
        }
    }
}
