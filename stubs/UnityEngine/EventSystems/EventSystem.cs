// Stand-in for the Unity engine: the event system, with a UI raycast over the live Graphic components.
using System;
using System.Collections.Generic;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    public class EventSystem : UIBehaviour
    {
        public static EventSystem current { get; set; }

        protected override void OnEnable()
        {
            base.OnEnable();
            if (current == null) current = this;
        }

        protected override void OnDisable()
        {
            // Disabling the current system leaves current null here even when another system is
            // enabled, whereas Unity falls back to another enabled event system.
            if (current == (object)this) current = null;
            base.OnDisable();
        }

        /// <summary>
        /// Lists the UI under the pointer, top-most first: every active, enabled Graphic that is a
        /// raycast target, not under a CanvasGroup that stops raycasts, and whose rectangle holds
        /// the pointer's position (see Graphic.ContainsScreenPoint).
        /// </summary>
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
            List<Graphic> hits = new List<Graphic>();
            // Every live Graphic is tested directly, with no raycaster components. In Unity,
            // raycaster modules feed RaycastAll, so a graphic needs a canvas with a
            // GraphicRaycaster, and physics colliders can also be hit.
            foreach (Graphic g in FindObjectsOfType(typeof(Graphic)))
            {
                if (g.IsRaycastHit(eventData.position)) hits.Add(g);
            }
            hits.Sort((a, b) => CompareTopFirst(a, b));
            for (int i = 0; i < hits.Count; i++)
            {
                Canvas canvas = hits[i].canvas;
                raycastResults.Add(new RaycastResult
                {
                    gameObject = hits[i].gameObject,
                    index = i,
                    depth = hits.Count - i,
                    sortingOrder = canvas == null ? 0 : canvas.sortingOrder,
                    screenPosition = eventData.position
                });
            }
        }

        /// <summary>A higher canvas sorting order is on top; within it, what comes later in the hierarchy.</summary>
        private static int CompareTopFirst(Graphic a, Graphic b)
        {
            int orderA = a.canvas == null ? 0 : a.canvas.sortingOrder;
            int orderB = b.canvas == null ? 0 : b.canvas.sortingOrder;
            // Only canvas sorting order is compared here. Unity's event system compares sorting
            // layers first and also orders by raycaster module and distance.
            if (orderA != orderB) return orderB.CompareTo(orderA);
            List<int> pathA = HierarchyPath(a.transform), pathB = HierarchyPath(b.transform);
            for (int i = 0; i < Math.Min(pathA.Count, pathB.Count); i++)
            {
                if (pathA[i] != pathB[i]) return pathB[i].CompareTo(pathA[i]);
            }
            return pathB.Count.CompareTo(pathA.Count);
        }

        private static List<int> HierarchyPath(Transform t)
        {
            List<int> path = new List<int>();
            for (; t.parent != null; t = t.parent) path.Insert(0, t.GetSiblingIndex());
            path.Insert(0, t.GetInstanceID());
            return path;
        }
    }

    public interface IEventSystemHandler
    {
    }

    public interface IPointerClickHandler : IEventSystemHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }

    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem)
        {
        }

        public bool used { get; private set; }

        public void Use()
        {
            used = true;
        }
    }

    public class PointerEventData : BaseEventData
    {
        public enum InputButton
        {
            Left = 0,
            Right = 1,
            Middle = 2
        }

        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }

        public Vector2 position { get; set; }

        public InputButton button { get; set; }
    }

    public struct RaycastResult
    {
        public GameObject gameObject;
        public int index;
        public int depth;
        public int sortingOrder;
        public Vector2 screenPosition;
    }
}
