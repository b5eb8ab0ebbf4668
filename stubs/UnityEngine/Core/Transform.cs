// Stand-in for Unity's UnityEngine.Transform: parent/children, local and world position, rotation and scale.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component
    {
        internal Vector3 m_LocalPosition;
        internal Quaternion m_LocalRotation = Quaternion.identity;
        internal Vector3 m_LocalScale = Vector3.one;
        internal Transform m_Parent;
        internal readonly List<Transform> m_Children = new List<Transform>();

        internal Transform() { }

        internal virtual Vector3 GetLocalPosition() => m_LocalPosition;
        internal virtual void SetLocalPosition(Vector3 v) => m_LocalPosition = v;

        public Vector3 localPosition { get => GetLocalPosition(); set { SetLocalPosition(value); hasChanged = true; } }
        public Quaternion localRotation { get => m_LocalRotation; set { m_LocalRotation = value; hasChanged = true; } }
        public Vector3 localScale { get => m_LocalScale; set { m_LocalScale = value; hasChanged = true; } }
        public Vector3 localEulerAngles { get => m_LocalRotation.eulerAngles; set => localRotation = Quaternion.Euler(value); }
        public bool hasChanged { get; set; }

        internal Matrix4x4 localToWorldMatrix
        {
            get
            {
                var m = Matrix4x4.TRS(GetLocalPosition(), m_LocalRotation, m_LocalScale);
                return m_Parent == null ? m : m_Parent.localToWorldMatrix * m;
            }
        }

        public Vector3 position
        {
            get => m_Parent == null ? GetLocalPosition() : m_Parent.localToWorldMatrix.MultiplyPoint3x4(GetLocalPosition());
            set => localPosition = m_Parent == null ? value : m_Parent.localToWorldMatrix.inverse.MultiplyPoint3x4(value);
        }
        public Quaternion rotation
        {
            get => m_Parent == null ? m_LocalRotation : m_Parent.rotation * m_LocalRotation;
            set => localRotation = m_Parent == null ? value : Quaternion.Inverse(m_Parent.rotation) * value;
        }
        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        internal Vector3 lossyScale => m_Parent == null ? m_LocalScale : Vector3.Scale(m_Parent.lossyScale, m_LocalScale);

        public Vector3 TransformPoint(Vector3 p) => localToWorldMatrix.MultiplyPoint3x4(p);
        public Vector3 InverseTransformPoint(Vector3 p) => localToWorldMatrix.inverse.MultiplyPoint3x4(p);
        // Moves along the object's own axes.
        public void Translate(Vector3 translation) => position += rotation * translation;

        public Transform parent { get => m_Parent; set => SetParent(value, true); }
        public int childCount => m_Children.Count;
        /// <summary>
        /// An index out of range throws ArgumentOutOfRangeException from the list here, while Unity
        /// throws a UnityException.
        /// </summary>
        public Transform GetChild(int index) => m_Children[index];

        public void SetParent(Transform p) => SetParent(p, true);
        // Lifecycle follows: an object that ends up under an inactive parent (or in no scene) is disabled, and the other way round.
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (m_Destroyed || (p != null && p.m_Destroyed) || p == (object)m_Parent) return;
            for (var t = p; t != null; t = t.m_Parent)
                if (t == (object)this) { Debug.LogError("Cannot make a Transform a child of itself or of its children."); return; }
            Vector3 wp = default, ws = default; Quaternion wr = default;
            if (worldPositionStays) { wp = position; wr = rotation; ws = lossyScale; }
            Attach(p);
            if (worldPositionStays)
            {
                position = wp; rotation = wr;
                var ps = p != null ? p.lossyScale : Vector3.one;
                m_LocalScale = new Vector3(Div(ws.x, ps.x), Div(ws.y, ps.y), Div(ws.z, ps.z));
            }
            if (m_GO != null) Engine.Refresh(m_GO);
        }
        static float Div(float a, float b) => b == 0f ? 0f : a / b;

        // Moves this transform under p (or to the root of its current scene) without lifecycle calls.
        internal void Attach(Transform p)
        {
            var scene = m_GO.SceneOf;
            if (m_Parent != null) m_Parent.m_Children.Remove(this);
            else scene?.roots.Remove(m_GO);
            m_Parent = p;
            if (p != null) { p.m_Children.Add(this); m_GO.m_Scene = null; }
            else { m_GO.m_Scene = scene; scene?.roots.Add(m_GO); }
            hasChanged = true;
        }

        public void SetAsLastSibling()
        {
            var list = m_Parent != null ? m_Parent.m_Children : null;
            if (list != null) { list.Remove(this); list.Add(this); }
            else if (m_GO.m_Scene != null) { m_GO.m_Scene.roots.Remove(m_GO); m_GO.m_Scene.roots.Add(m_GO); }
        }

        // Copies the local placement values (used when cloning).
        internal virtual void CopyLocal(Transform src)
        {
            m_LocalPosition = src.m_LocalPosition; m_LocalRotation = src.m_LocalRotation; m_LocalScale = src.m_LocalScale;
        }
    }
}
