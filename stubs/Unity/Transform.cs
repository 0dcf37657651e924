// Stand-in for Unity's Transform and RectTransform (UnityEngine): hierarchy, sibling order, positions and
// scale. World position is the sum of the local positions up the hierarchy (no rotation or scale applied).
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Transform parentValue;
        internal readonly List<Transform> children = new List<Transform>();

        [SerializeField]
        private Vector3 m_LocalPosition;
        [SerializeField]
        private Vector3 m_LocalScale = Vector3.one;
        [SerializeField]
        private Quaternion m_LocalRotation;

        public Transform parent
        {
            get => parentValue;
            set => SetParent(value);
        }

        public Vector3 localPosition
        {
            get => m_LocalPosition;
            set => m_LocalPosition = value;
        }

        public Vector3 position
        {
            get => parentValue == null ? m_LocalPosition : parentValue.position + m_LocalPosition;
            set => m_LocalPosition = parentValue == null ? value : value - parentValue.position;
        }

        public Vector3 localScale
        {
            get => m_LocalScale;
            set => m_LocalScale = value;
        }

        public Quaternion localRotation
        {
            get => m_LocalRotation;
            set => m_LocalRotation = value;
        }

        public Vector3 localEulerAngles
        {
            get => m_LocalRotation.eulerAngles;
            set => m_LocalRotation.eulerAngles = value;
        }

        /// <summary>
        /// The angles are added to the Euler angles. Unity's Rotate turns about the object's own
        /// axes by multiplying rotations, which gives other results once more than one axis turns.
        /// </summary>
        public void Rotate(Vector3 eulers) => m_LocalRotation.eulerAngles = m_LocalRotation.eulerAngles + eulers;

        public Transform root => parentValue == null ? this : parentValue.root;

        public int childCount => children.Count;

        public Transform GetChild(int index) => children[index];

        public void SetAsLastSibling()
        {
            if (parentValue != null)
            {
                parentValue.children.Remove(this);
                parentValue.children.Add(this);
            }
        }

        public void SetParent(Transform newParent) => SetParent(newParent, true);

        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            bool wasActive = gameObject.activeInHierarchy;
            Vector3 world = position;
            if (parentValue != null)
            {
                parentValue.children.Remove(this);
            }
            else
            {
                Engine.roots.Remove(gameObject);
            }
            parentValue = newParent;
            if (newParent != null)
            {
                newParent.children.Add(this);
                gameObject.keep = false;
            }
            else if (gameObject.inScene)
            {
                Engine.roots.Add(gameObject);
            }
            if (worldPositionStays)
            {
                position = world;
            }
            Engine.HierarchyChanged(gameObject, wasActive);
        }

        /// <summary>Finds a child by a relative path of names; inactive children are found too.</summary>
        public Transform Find(string path)
        {
            Transform t = this;
            foreach (string part in path.Split('/'))
            {
                t = t.children.FirstOrDefault(c => c.name == part && !c.gameObject.destroyed);
                if (t == null)
                {
                    return null;
                }
            }
            return t;
        }

        public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();
    }

    /// <summary>UI transform: the anchored position is the local position's x and y; the rect is the size.</summary>
    public class RectTransform : Transform
    {
        [SerializeField]
        private Vector2 m_SizeDelta = new Vector2(100, 100);

        public Vector2 anchoredPosition
        {
            get => new Vector2(localPosition.x, localPosition.y);
            set => localPosition = new Vector3(value.x, value.y, localPosition.z);
        }

        public Vector2 sizeDelta
        {
            get => m_SizeDelta;
            set => m_SizeDelta = value;
        }

        /// <summary>
        /// The rect is always centred as if the pivot were (0.5, 0.5); in Unity the rect's x and y
        /// follow the pivot, so a pivot of (0, 0) gives (0, 0, w, h).
        /// </summary>
        public Rect rect => new Rect(-m_SizeDelta.x / 2, -m_SizeDelta.y / 2, m_SizeDelta.x, m_SizeDelta.y);
    }

    public class Camera : Behaviour
    {
    }

    public static class RectTransformUtility
    {
        /// <summary>Screen and canvas units are the same here, so the point is taken relative to the rect's position.</summary>
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            // The camera is ignored and true is returned for every point; Unity returns false when
            // the screen ray misses the rectangle's plane.
            Vector3 origin = rect == null ? Vector3.zero : rect.position;
            localPoint = new Vector2(screenPoint.x - origin.x, screenPoint.y - origin.y);
            return true;
        }
    }
}
