/*
 * Animates a stroke by widening a sprite from zero to its authored width while the Jump input is
 * held. It also exposes a marker position that travels along the stroke's right axis.
 */
using UnityEngine;

namespace CyriLin
{
    [RequireComponent(typeof(SpriteRenderer))]
    public class MarkerStroke : MonoBehaviour
    {
        public float MoveToWidth = 0.1f;
        public float DrawSpeed = 1f;
        private float maxWidth;
        private float w;
        private float h;
        private SpriteRenderer mSRenderer;

        void Awake()
        {
            mSRenderer = GetComponent<SpriteRenderer>();
            // The authored size is remembered before the width is collapsed to zero.
            maxWidth = mSRenderer.size.x;
            h = mSRenderer.size.y;
            mSRenderer.size = new Vector2(0, h);
        }

        public void Reset()
        {
            mSRenderer = GetComponent<SpriteRenderer>();
            w = 0;
            mSRenderer.size = new Vector2(0, h);
        }

        public bool Draw()
        {
            var delta = Time.deltaTime * DrawSpeed;
            // Clamped so completion is reported exactly when the width reaches maxWidth; with
            // DrawSpeed 1 and maxWidth 2 that takes two seconds.
            w = Mathf.Clamp(w + delta, 0, maxWidth);
            mSRenderer.size = new Vector2(w, h);

            return w == maxWidth;
        }

        public Vector3 MarkerPos()
        {
            // With w 0.5 and MoveToWidth 0.1 the point sits 0.1 units along transform.right.
            return transform.position + 2 * w * MoveToWidth * transform.right;
        }

        void Update()
        {
            if (InputAxis.GET(RedefinableID.Jump))
            {
                Draw();
            }
        }

    }
}
