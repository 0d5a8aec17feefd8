// Stand-in for UnityEngine's renderers (Renderer, MeshRenderer, SkinnedMeshRenderer, SpriteRenderer,
// TrailRenderer), MeshFilter and LODGroup: they draw nothing and hold their values; bounds are computed
// from the mesh or sprite and the transform.
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;
        Material[] m_Materials = new Material[0];
        int m_InstancedBy; // identity of the renderer that made the copies in m_Materials (a clone makes its own)
        MaterialPropertyBlock m_Block = new MaterialPropertyBlock();

        public Material[] sharedMaterials
        {
            get => (Material[])m_Materials.Clone();
            set { m_Materials = value != null ? (Material[])value.Clone() : new Material[0]; m_InstancedBy = 0; }
        }
        public Material sharedMaterial
        {
            get => m_Materials.Length > 0 ? m_Materials[0] : null;
            set { if (m_Materials.Length == 0) m_Materials = new Material[1]; m_Materials[0] = value; m_InstancedBy = 0; }
        }
        public Material[] materials
        {
            get
            {
                if (m_InstancedBy != RuntimeHelpers.GetHashCode(this))
                {
                    for (int i = 0; i < m_Materials.Length; i++)
                        if (m_Materials[i] != null) m_Materials[i] = new Material(m_Materials[i]) { name = m_Materials[i].name + " (Instance)" };
                    m_InstancedBy = RuntimeHelpers.GetHashCode(this);
                }
                return (Material[])m_Materials.Clone();
            }
            set { sharedMaterials = value; m_InstancedBy = RuntimeHelpers.GetHashCode(this); }
        }
        public Material material
        {
            get { Material[] m = materials; return m.Length > 0 ? m[0] : null; }
            set { sharedMaterial = value; m_InstancedBy = RuntimeHelpers.GetHashCode(this); }
        }

        /// <summary>
        /// A null block throws here, while Unity's SetPropertyBlock(null) clears the renderer's
        /// overrides.
        /// </summary>
        public void SetPropertyBlock(MaterialPropertyBlock properties) => m_Block.CopyFrom(properties);
        public void GetPropertyBlock(MaterialPropertyBlock dest) => dest.CopyFrom(m_Block);

        internal virtual Bounds LocalBounds => new Bounds(Vector3.zero, Vector3.zero);

        public Bounds bounds
        {
            get
            {
                Bounds l = LocalBounds;
                Transform t = transform;
                Bounds w = new Bounds(t.TransformPoint(l.center), Vector3.zero);
                for (int i = 0; i < 8; i++)
                    w.Encapsulate(t.TransformPoint(l.center + Vector3.Scale(l.extents, new Vector3((i & 1) * 2 - 1, (i & 2) - 1, (i & 4) / 2 - 1))));
                return w;
            }
        }
    }

    public class MeshRenderer : Renderer
    {
        internal override Bounds LocalBounds
        {
            get { MeshFilter f = GetComponent<MeshFilter>(); return f != null && f.sharedMesh != null ? f.sharedMesh.bounds : base.LocalBounds; }
        }
    }

    public class SkinnedMeshRenderer : Renderer
    {
        public Mesh sharedMesh;
        internal override Bounds LocalBounds => sharedMesh != null ? sharedMesh.bounds : base.LocalBounds;
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        internal override Bounds LocalBounds => sprite != null ? sprite.bounds : base.LocalBounds;
    }

    public class TrailRenderer : Renderer { }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh;
    }

    public struct LOD
    {
        public float screenRelativeTransitionHeight;
        public Renderer[] renderers;
    }

    public class LODGroup : Component
    {
        LOD[] m_LODs = new LOD[0];
        /// <summary>
        /// The levels are only stored here; nothing switches renderers by screen height as Unity's
        /// LODGroup does.
        /// </summary>
        public void SetLODs(LOD[] lods) => m_LODs = (LOD[])lods.Clone();
    }
}
