// Stand-in for UnityEngine's renderers (Renderer, MeshRenderer, SkinnedMeshRenderer, SpriteRenderer,
// TrailRenderer, LineRenderer), MeshFilter, TextMesh and LODGroup: they draw nothing and hold their values;
// bounds are computed from the mesh or sprite and the transform.
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine.Rendering;

namespace UnityEngine
{
    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;
        public ShadowCastingMode shadowCastingMode = ShadowCastingMode.On;
        public bool receiveShadows = true;
        public int sortingOrder, sortingLayerID;
        public string sortingLayerName = "Default";
        Material[] m_Materials = new Material[0];
        int m_InstancedBy; // identity of the renderer that made the copies in m_Materials (a clone makes its own)
        MaterialPropertyBlock m_Block = new MaterialPropertyBlock();

        public bool isVisible => enabled && gameObject.activeInHierarchy;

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

        public void SetPropertyBlock(MaterialPropertyBlock properties) => m_Block.CopyFrom(properties);
        public void GetPropertyBlock(MaterialPropertyBlock dest) => dest.CopyFrom(m_Block);
        public bool HasPropertyBlock() => !m_Block.isEmpty;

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
        public Transform rootBone;
        public Transform[] bones = new Transform[0];
        public bool updateWhenOffscreen;
        public Bounds localBounds;
        internal override Bounds LocalBounds => localBounds.size != Vector3.zero || sharedMesh == null ? localBounds : sharedMesh.bounds;
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
        public bool flipX, flipY;
        internal override Bounds LocalBounds => sprite != null ? sprite.bounds : base.LocalBounds;
    }

    public class TrailRenderer : Renderer
    {
        public float time = 5f, startWidth = 1f, endWidth = 1f, minVertexDistance = 0.1f;
        public bool emitting = true, autodestruct;
    }

    public class LineRenderer : Renderer
    {
        List<Vector3> m_Positions = new List<Vector3>();
        public float startWidth = 1f, endWidth = 1f;
        public Color startColor = Color.white, endColor = Color.white;
        public bool useWorldSpace = true, loop;
        public int positionCount
        {
            get => m_Positions.Count;
            set { while (m_Positions.Count < value) m_Positions.Add(Vector3.zero); if (m_Positions.Count > value) m_Positions.RemoveRange(value, m_Positions.Count - value); }
        }
        public void SetPosition(int index, Vector3 position) => m_Positions[index] = position;
        public Vector3 GetPosition(int index) => m_Positions[index];
        public void SetPositions(Vector3[] positions) { m_Positions = new List<Vector3>(positions); }
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh;
        int m_InstancedBy;
        public Mesh mesh
        {
            get
            {
                if (sharedMesh != null && m_InstancedBy != RuntimeHelpers.GetHashCode(this)) { sharedMesh = Object.Instantiate(sharedMesh); m_InstancedBy = RuntimeHelpers.GetHashCode(this); }
                return sharedMesh;
            }
            set { sharedMesh = value; m_InstancedBy = RuntimeHelpers.GetHashCode(this); }
        }
    }

    public class TextMesh : Component
    {
        public string text = "";
        public Color color = Color.white;
        public int fontSize;
    }

    public struct LOD
    {
        public float screenRelativeTransitionHeight, fadeTransitionWidth;
        public Renderer[] renderers;
        public LOD(float screenRelativeTransitionHeight, Renderer[] renderers)
        {
            this.screenRelativeTransitionHeight = screenRelativeTransitionHeight;
            this.renderers = renderers;
            fadeTransitionWidth = 0;
        }
    }

    public class LODGroup : Component
    {
        LOD[] m_LODs = new LOD[0];
        public bool enabled { get; set; } = true;
        public int lodCount => m_LODs.Length;
        public void SetLODs(LOD[] lods) => m_LODs = (LOD[])lods.Clone();
        public LOD[] GetLODs() => (LOD[])m_LODs.Clone();
    }
}
