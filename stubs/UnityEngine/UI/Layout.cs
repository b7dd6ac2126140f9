// Stand-in for UnityEngine.UI's layout components (Unity UI package; Unity can't run here). They keep their
// settings and report sizes from their children's rectangles; they don't move the children.
using System;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>
    /// Every size query rescans the active child RectTransforms, and nothing is cached.
    /// </summary>
    [Serializable]
    public class RectOffset
    {
        public int left, right, top, bottom;

        public int horizontal => left + right;
        public int vertical => top + bottom;
    }

    public abstract class LayoutGroup : UIBehaviour
    {
        public RectOffset padding = new RectOffset();

        protected RectTransform[] Children()
        {
            System.Collections.Generic.List<RectTransform> list = new System.Collections.Generic.List<RectTransform>();
            foreach (Transform child in transform)
                if (child is RectTransform rt && child.gameObject.activeInHierarchy)
                    list.Add(rt);
            return list.ToArray();
        }

        /// <summary>
        /// Only the padding counts here; Unity's horizontal and vertical groups also add their
        /// children's minimum widths.
        /// </summary>
        public virtual float minWidth => padding.horizontal;

        /// <summary>The tallest child plus the padding.</summary>
        public virtual float preferredHeight
        {
            get
            {
                float max = 0f;
                foreach (RectTransform child in Children())
                    max = Mathf.Max(max, child.rect.height);
                return max + padding.vertical;
            }
        }
    }

    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
        public float spacing;
        /// <summary>
        /// Nothing reads this here; in Unity it makes the group set the children's heights.
        /// </summary>
        public bool childControlHeight;
    }

    public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
    }

    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
        /// <summary>The children's heights and the spacing between them, plus the padding.</summary>
        public override float preferredHeight
        {
            get
            {
                RectTransform[] children = Children();
                float sum = 0f;
                foreach (RectTransform child in children)
                    sum += child.rect.height;
                return sum + spacing * Mathf.Max(0, children.Length - 1) + padding.vertical;
            }
        }
    }

    public class GridLayoutGroup : LayoutGroup
    {
        public enum Constraint { Flexible = 0, FixedColumnCount = 1, FixedRowCount = 2 }

        public Vector2 cellSize = new Vector2(100f, 100f);
        public Vector2 spacing;
        public Constraint constraint;
        public int constraintCount = 2;

        private int Columns(int count)
        {
            if (constraint == Constraint.FixedColumnCount)
                return constraintCount;
            if (constraint == Constraint.FixedRowCount)
                return Mathf.CeilToInt(count / (float)constraintCount - 0.001f);
            return 1;
        }

        public override float minWidth => padding.horizontal + (cellSize.x + spacing.x) * Columns(Children().Length) - spacing.x;

        public override float preferredHeight
        {
            get
            {
                int count = Children().Length;
                // Flexible is treated as one column, giving one row per child; Unity fits as many
                // columns as the group's current width holds.
                int rows = constraint == Constraint.FixedRowCount ? constraintCount : Mathf.CeilToInt(count / (float)Mathf.Max(1, Columns(count)) - 0.001f);
                return padding.vertical + (cellSize.y + spacing.y) * rows - spacing.y;
            }
        }
    }

    public class ContentSizeFitter : UIBehaviour
    {
        public enum FitMode { Unconstrained = 0, PreferredSize = 2 }

        public FitMode verticalFit;
    }
}
