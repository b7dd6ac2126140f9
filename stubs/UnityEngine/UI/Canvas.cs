// Stand-in for UnityEngine.Canvas, CanvasGroup, RectTransform's members and RectTransformUtility (Unity engine;
// Unity can't run here). A root canvas that is not in world space takes the screen's size, as in Unity.

namespace UnityEngine
{
    /// <summary>
    /// The stub differs from Unity in a few ways. A root canvas is fitted to the screen only when
    /// it is enabled or its render mode is set. Each RectTransform keeps its anchored position and
    /// brings its local position up to date only when its geometry is read, through Sync and
    /// SyncChain. RectTransformUtility runs SyncChain before it maps a screen point into a
    /// rectangle.
    /// </summary>
    public enum RenderMode { ScreenSpaceOverlay = 0, ScreenSpaceCamera = 1, WorldSpace = 2 }

    /// <summary>A MonoBehaviour here (a Behaviour in Unity) so that it can size its root RectTransform when enabled.</summary>
    public sealed class Canvas : MonoBehaviour
    {
        [SerializeField] private RenderMode m_RenderMode;
        public int sortingOrder;
        public Camera worldCamera;

        public RenderMode renderMode
        {
            get => m_RenderMode;
            set
            {
                m_RenderMode = value;
                FitScreen();
            }
        }

        public bool isRootCanvas => transform.parent == null || transform.parent.GetComponentInParent<Canvas>(true) == null;

        public Canvas rootCanvas
        {
            get
            {
                Canvas root = this;
                foreach (Canvas c in GetComponentsInParent<Canvas>(true))
                    root = c;
                return root;
            }
        }

        /// <summary>
        /// This does nothing here, while Unity forces canvases to update their content. Here
        /// geometry is brought up to date only when a RectTransform is read.
        /// </summary>
        public static void ForceUpdateCanvases()
        {
        }

        private void OnEnable() => FitScreen();

        private void FitScreen()
        {
            if (m_RenderMode == RenderMode.WorldSpace || !isRootCanvas || !(transform is RectTransform rt))
                return;
            // This stub lays out a Screen Space - Camera root canvas in screen pixels, like an
            // overlay one; Unity places such a canvas in front of its camera at the plane
            // distance. The screen size is also taken only on enable or on a render mode change,
            // while Unity follows later changes of the screen size.
            Vector2 screen = new Vector2(Screen.width, Screen.height);
            rt.anchorMin = rt.anchorMax = rt.pivot = new Vector2(0.5f, 0.5f);
            rt.localScale = Vector3.one;
            rt.sizeDelta = screen;
            rt.localPosition = new Vector3(screen.x / 2f, screen.y / 2f, 0f);
        }
    }

    public sealed class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
        public bool interactable = true;
        public bool blocksRaycasts = true;
        public bool ignoreParentGroups;

        /// <summary>Walks the groups above a GameObject as Unity does, stopping at one that ignores its parents.</summary>
        internal static void Combine(GameObject go, out float alpha, out bool interactable, out bool blocksRaycasts)
        {
            alpha = 1f;
            interactable = blocksRaycasts = true;
            for (Transform t = go.transform; t != null; t = t.parent)
            {
                bool stop = false;
                foreach (CanvasGroup g in t.GetComponents<CanvasGroup>())
                    if (g.isActiveAndEnabled)
                    {
                        alpha *= g.alpha;
                        interactable &= g.interactable;
                        blocksRaycasts &= g.blocksRaycasts;
                        stop |= g.ignoreParentGroups;
                    }
                if (stop)
                    break;
            }
        }
    }

    [System.Flags]
    public enum DrivenTransformProperties { Anchors = 30 }

    /// <summary>Marks properties as driven by a component, which only matters to Unity's editor.</summary>
    public struct DrivenRectTransformTracker
    {
        public void Add(Object driver, RectTransform rectTransform, DrivenTransformProperties drivenProperties)
        {
        }

        public void Clear()
        {
        }
    }

    /// <summary>Unity keeps the anchored position when the parent's rect changes or the element moves to another
    /// parent; here the local position follows the anchored position lazily, whenever the geometry is read.</summary>
    public sealed partial class RectTransform
    {
        public enum Axis { Horizontal = 0, Vertical = 1 }

        private Vector2 m_AnchorMin = new Vector2(0.5f, 0.5f), m_AnchorMax = new Vector2(0.5f, 0.5f);
        private Vector2 m_SizeDelta = new Vector2(100f, 100f), m_Pivot = new Vector2(0.5f, 0.5f);
        private Vector2 m_AnchoredPosition;
        private Vector3 syncedLocal;
        private Rect syncedParent;

        private Rect ParentRect => parent is RectTransform p ? p.rect : default(Rect);

        private Vector2 AnchorReference(Rect parentRect)
        {
            Vector2 anchor = new Vector2(Mathf.Lerp(m_AnchorMin.x, m_AnchorMax.x, m_Pivot.x), Mathf.Lerp(m_AnchorMin.y, m_AnchorMax.y, m_Pivot.y));
            return parentRect.min + anchor * parentRect.size;
        }

        /// <summary>Takes up a local position that code set directly, or places the element again after its parent changed.</summary>
        private void Sync()
        {
            Rect parentRect = ParentRect;
            if (localPosition != syncedLocal)
                m_AnchoredPosition = (Vector2)localPosition - AnchorReference(parentRect);
            else if (parentRect != syncedParent)
                Place(parentRect);
            syncedParent = parentRect;
        }

        private void Place(Rect parentRect)
        {
            Vector2 p = AnchorReference(parentRect) + m_AnchoredPosition;
            localPosition = syncedLocal = new Vector3(p.x, p.y, localPosition.z);
            syncedParent = parentRect;
        }

        /// <summary>Changes the anchors or pivot and keeps the anchored position, as Unity does.</summary>
        private void Reanchor(Vector2 anchorMin, Vector2 anchorMax, Vector2 pivot)
        {
            Sync();
            m_AnchorMin = anchorMin;
            m_AnchorMax = anchorMax;
            m_Pivot = pivot;
            Place(ParentRect);
        }

        public Vector2 anchoredPosition
        {
            get
            {
                Sync();
                return m_AnchoredPosition;
            }
            set
            {
                m_AnchoredPosition = value;
                Place(ParentRect);
            }
        }

        public Vector3 anchoredPosition3D
        {
            get => new Vector3(anchoredPosition.x, anchoredPosition.y, localPosition.z);
            set
            {
                localPosition = new Vector3(localPosition.x, localPosition.y, value.z);
                anchoredPosition = value;
            }
        }

        public Vector2 anchorMin
        {
            get => m_AnchorMin;
            set => Reanchor(value, m_AnchorMax, m_Pivot);
        }

        public Vector2 anchorMax
        {
            get => m_AnchorMax;
            set => Reanchor(m_AnchorMin, value, m_Pivot);
        }

        public Vector2 pivot
        {
            get => m_Pivot;
            set => Reanchor(m_AnchorMin, m_AnchorMax, value);
        }

        public Vector2 sizeDelta
        {
            get => m_SizeDelta;
            set
            {
                Sync();
                m_SizeDelta = value;
            }
        }

        public Vector2 offsetMin
        {
            get => anchoredPosition - m_SizeDelta * m_Pivot;
            set
            {
                Vector2 offset = value - offsetMin;
                sizeDelta -= offset;
                anchoredPosition += offset * (Vector2.one - m_Pivot);
            }
        }

        public Vector2 offsetMax
        {
            get => anchoredPosition + m_SizeDelta * (Vector2.one - m_Pivot);
            set
            {
                Vector2 offset = value - offsetMax;
                sizeDelta += offset;
                anchoredPosition += offset * m_Pivot;
            }
        }

        /// <summary>The element's rectangle in its own local space: the pivot is at the origin.</summary>
        public Rect rect
        {
            get
            {
                Vector2 size = m_SizeDelta + (m_AnchorMax - m_AnchorMin) * ParentRect.size;
                return new Rect(-m_Pivot * size, size);
            }
        }

        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            Vector2 stretch = (m_AnchorMax - m_AnchorMin) * ParentRect.size;
            if (axis == Axis.Horizontal)
                sizeDelta = new Vector2(size - stretch.x, m_SizeDelta.y);
            else
                sizeDelta = new Vector2(m_SizeDelta.x, size - stretch.y);
        }

        public void GetLocalCorners(Vector3[] fourCornersArray)
        {
            Rect r = rect;
            fourCornersArray[0] = new Vector3(r.xMin, r.yMin, 0f);
            fourCornersArray[1] = new Vector3(r.xMin, r.yMax, 0f);
            fourCornersArray[2] = new Vector3(r.xMax, r.yMax, 0f);
            fourCornersArray[3] = new Vector3(r.xMax, r.yMin, 0f);
        }

        public void GetWorldCorners(Vector3[] fourCornersArray)
        {
            SyncChain(this);
            GetLocalCorners(fourCornersArray);
            for (int i = 0; i < 4; i++)
                fourCornersArray[i] = TransformPoint(fourCornersArray[i]);
        }

        /// <summary>Brings the local positions of an element and of its parents up to date, the root first.</summary>
        internal static void SyncChain(Transform t)
        {
            if (t == null)
                return;
            SyncChain(t.parent);
            (t as RectTransform)?.Sync();
        }
    }

    /// <summary>Screen points against rectangles. Screen-space canvases are laid out in screen pixels here, so a
    /// camera is only needed for world-space canvases.</summary>
    public static class RectTransformUtility
    {
        private static Vector3 ToWorld(Vector2 screenPoint, RectTransform rect, Camera cam, out bool ok)
        {
            ok = true;
            Canvas canvas = rect.GetComponentInParent<Canvas>(true)?.rootCanvas;
            if (cam == null || canvas == null || canvas.renderMode == RenderMode.ScreenSpaceOverlay)
                return new Vector3(screenPoint.x, screenPoint.y, rect.position.z);
            Ray ray = cam.ScreenPointToRay(screenPoint);
            Plane plane = new Plane(rect.rotation * -Vector3.forward, rect.position);
            ok = plane.Raycast(ray, out float distance);
            return ray.GetPoint(distance);
        }

        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            RectTransform.SyncChain(rect);
            Vector3 world = ToWorld(screenPoint, rect, cam, out bool ok);
            localPoint = ok ? (Vector2)rect.InverseTransformPoint(world) : Vector2.zero;
            return ok;
        }

        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint) => RectangleContainsScreenPoint(rect, screenPoint, null);

        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam)
        {
            return ScreenPointToLocalPointInRectangle(rect, screenPoint, cam, out Vector2 local) && rect.rect.Contains(local);
        }
    }
}
