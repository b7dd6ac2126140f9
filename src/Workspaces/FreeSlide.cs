/*
 * Moves the object along the straight line between MinLocator and MaxLocator, with Factor as the
 * fraction of the way from the minimum.
 */
using UnityEngine;

namespace Workspaces
{
    public class FreeSlide : Controllable
    {
        public Transform MinLocator;
        public Transform MaxLocator;

        protected override void Awake()
        {
            base.Awake();

            if (MinLocator == null || MaxLocator == null)
            {
                Debug.LogError($"{this} doesn't have dependencies assigned!");
            }

            // The starting value is the distance to MinLocator divided by the locator span, so an
            // object placed on the segment keeps its spot. Example: 0.2 from the minimum on a 0.8
            // span gives 0.25.
            position = Vector3.Distance(MinLocator.position, transform.position) / Vector3.Distance(MinLocator.position, MaxLocator.position);
            target = position;
        }

        protected override void Update()
        {
            base.Update();

            transform.position = Vector3.Lerp(MinLocator.position, MaxLocator.position, position);
        }

        /// <summary>
        /// Moves the shared locator transform itself, so the path changes on the next Update.
        /// </summary>
        public void SetMinLocatorTo(Transform t)
        {
            MinLocator.position = t.position;
            MinLocator.rotation = t.rotation;
        }

        public void SetMaxLocatorTo(Transform t)
        {
            MaxLocator.position = t.position;
            MaxLocator.rotation = t.rotation;
        }

        /// <summary>
        /// Moves the object without changing position, so the next Update puts it back.
        /// </summary>
        public void TestSetPosition(float f)
        {
            transform.position = Vector3.Lerp(MinLocator.position, MaxLocator.position, f);
        }
    }
}
