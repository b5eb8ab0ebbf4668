// Stand-in for Unity's UnityEngine.RectTransform: anchors, anchoredPosition, sizeDelta, offsets and the rect they give.
namespace UnityEngine
{
    public sealed class RectTransform : Transform
    {
        internal Vector2 m_AnchorMin = new Vector2(0.5f, 0.5f), m_AnchorMax = new Vector2(0.5f, 0.5f);
        internal Vector2 m_AnchoredPosition, m_SizeDelta = new Vector2(100f, 100f), m_Pivot = new Vector2(0.5f, 0.5f);

        // Where the anchors put the pivot in the parent's local space when anchoredPosition is zero.
        Vector2 AnchorReference
        {
            get
            {
                if (!(m_Parent is RectTransform p)) return Vector2.zero;
                var r = p.rect;
                var a = new Vector2(Mathf.LerpUnclamped(m_AnchorMin.x, m_AnchorMax.x, m_Pivot.x), Mathf.LerpUnclamped(m_AnchorMin.y, m_AnchorMax.y, m_Pivot.y));
                return r.min + Vector2.Scale(a, r.size);
            }
        }
        // localPosition follows anchoredPosition (x, y), as in the engine.
        internal override Vector3 GetLocalPosition() { var v = AnchorReference + m_AnchoredPosition; return new Vector3(v.x, v.y, m_LocalPosition.z); }
        internal override void SetLocalPosition(Vector3 v) { m_AnchoredPosition = (Vector2)v - AnchorReference; m_LocalPosition.z = v.z; }

        public Vector2 anchoredPosition { get => m_AnchoredPosition; set => m_AnchoredPosition = value; }
        public Vector2 anchorMin { get => m_AnchorMin; set => m_AnchorMin = value; }
        public Vector2 anchorMax { get => m_AnchorMax; set => m_AnchorMax = value; }
        public Vector2 sizeDelta { get => m_SizeDelta; set => m_SizeDelta = value; }
        public Vector2 offsetMin
        {
            get => m_AnchoredPosition - Vector2.Scale(m_SizeDelta, m_Pivot);
            set { var d = value - offsetMin; m_SizeDelta -= d; m_AnchoredPosition += Vector2.Scale(d, Vector2.one - m_Pivot); }
        }
        public Vector2 offsetMax
        {
            get => m_AnchoredPosition + Vector2.Scale(m_SizeDelta, Vector2.one - m_Pivot);
            set { var d = value - offsetMax; m_SizeDelta += d; m_AnchoredPosition += Vector2.Scale(d, m_Pivot); }
        }
        // In local space around the pivot: the parent's size between the anchors plus sizeDelta.
        public Rect rect
        {
            get
            {
                var parentSize = m_Parent is RectTransform p ? p.rect.size : Vector2.zero;
                var size = Vector2.Scale(parentSize, m_AnchorMax - m_AnchorMin) + m_SizeDelta;
                return new Rect(-m_Pivot.x * size.x, -m_Pivot.y * size.y, size.x, size.y);
            }
        }
        internal override void CopyLocal(Transform src)
        {
            base.CopyLocal(src);
            if (src is RectTransform r) { m_AnchorMin = r.m_AnchorMin; m_AnchorMax = r.m_AnchorMax; m_AnchoredPosition = r.m_AnchoredPosition; m_SizeDelta = r.m_SizeDelta; m_Pivot = r.m_Pivot; }
            else SetLocalPosition(src.m_LocalPosition);
        }
    }
}
