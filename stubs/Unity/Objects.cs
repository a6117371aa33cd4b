// Stand-in for the Unity engine's object model: Object (with Unity's "fake null"), GameObject, Component, Behaviour, Transform and RectTransform.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;

namespace UnityEngine
{
    public class Object
    {
        private static int lastId;
        private int id = Interlocked.Increment(ref lastId);
        private string m_Name;
        internal bool destroyed;

        public virtual string name { get => m_Name; set => m_Name = value; }
        public int GetInstanceID() => id;

        /// <summary>Unity's equality: an object destroyed by a scene unload equals null.</summary>
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a.destroyed, bNull = b is null || b.destroyed;
            if (aNull || bNull) return aNull && bNull;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object other) => ReferenceEquals(this, other) || (other is null && destroyed);
        public override int GetHashCode() => id;
        public override string ToString() => $"{name} ({GetType().Name})";

        internal Object CloneAsset()
        {
            var copy = (Object)MemberwiseClone();
            copy.id = Interlocked.Increment(ref lastId);
            copy.destroyed = false;
            return copy;
        }

        /// <summary>Deep copy of a GameObject hierarchy (or of the hierarchy holding a component); see Cloner.</summary>
        public static T Instantiate<T>(T original) where T : Object => (T)Cloner.Instantiate(original);

        /// <summary>Keeps the target's whole root GameObject across scene loads.</summary>
        public static void DontDestroyOnLoad(Object target) => EngineHost.MarkPersistent(target);
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal readonly List<GameObject> children = new List<GameObject>();
        internal GameObject parentGo;
        internal bool activeSelfFlag = true;
        internal bool persistent;  // in the DontDestroyOnLoad "scene"
        internal bool isPrefab;    // a prefab asset: outside every scene, never messaged
        private Transform m_Transform;

        public GameObject(string name)
        {
            this.name = name;
            m_Transform = new Transform();
            Attach(m_Transform);
            EngineHost.Register(this);
        }

        public GameObject gameObject => this;
        public Transform transform => m_Transform;
        public bool activeSelf => activeSelfFlag;
        public bool activeInHierarchy => activeSelfFlag && !isPrefab && !destroyed && (parentGo == null || parentGo.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (activeSelfFlag == value) return;
            bool was = activeInHierarchy;
            activeSelfFlag = value;
            EngineHost.ActiveChanged(this, was);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            if (type == typeof(Transform)) return m_Transform;
            if (type == typeof(RectTransform)) return UseRectTransform();
            var c = (Component)Activator.CreateInstance(type, true);
            Attach(c);
            EngineHost.ComponentAdded(c);
            return c;
        }

        internal void Attach(Component c)
        {
            c.m_GameObject = this;
            components.Add(c);
            c.OnAttached();
        }

        /// <summary>Turns the Transform into a RectTransform (UI objects), keeping its values.</summary>
        internal RectTransform UseRectTransform()
        {
            if (m_Transform is RectTransform rt) return rt;
            rt = new RectTransform { m_GameObject = this };
            rt.CopyFrom(m_Transform);
            m_Transform.destroyed = true;
            components[components.IndexOf(m_Transform)] = rt;
            m_Transform = rt;
            return rt;
        }

        public T GetComponent<T>()
        {
            foreach (var c in components) if (c is T t) return t;
            return default;
        }

        /// <summary>Self first, then children depth-first in order; inactive objects are skipped unless includeInactive.</summary>
        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            if (!includeInactive && !activeInHierarchy) return default;
            foreach (var c in components) if (c is T t) return t;
            foreach (var child in children.ToArray())
            {
                var found = child.GetComponentInChildren<T>(includeInactive);
                if (found != null) return found;
            }
            return default;
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            CollectInChildren(list, includeInactive);
            return list.ToArray();
        }

        private void CollectInChildren<T>(List<T> list, bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) return;
            foreach (var c in components) if (c is T t) list.Add(t);
            foreach (var child in children.ToArray()) child.CollectInChildren(list, includeInactive);
        }

        /// <summary>Self first, then each parent up to the root.</summary>
        public T GetComponentInParent<T>(bool includeInactive = false)
        {
            for (var go = this; go != null; go = go.parentGo)
            {
                if (!includeInactive && !go.activeInHierarchy) continue;
                foreach (var c in go.components) if (c is T t) return t;
            }
            return default;
        }

        /// <summary>Calls the named method (any visibility) on every MonoBehaviour of this active object;
        /// the value is passed when the method takes one parameter.</summary>
        public void SendMessage(string methodName, object value = null)
        {
            if (!activeInHierarchy) return;
            foreach (var c in components.ToArray())
                if (c is MonoBehaviour mb && !mb.destroyed) EngineHost.Message(mb, methodName, value);
        }

        /// <summary>The first live active object with that name (a path "a/b" looks below a root named a).</summary>
        public static GameObject Find(string name) => EngineHost.FindObject(name);
    }

    public class Component : Object
    {
        internal GameObject m_GameObject;

        public GameObject gameObject => m_GameObject;
        public Transform transform => m_GameObject?.transform;
        public override string name
        {
            get => m_GameObject?.name;
            set { if (m_GameObject != null) m_GameObject.name = value; }
        }

        public T GetComponent<T>() => m_GameObject.GetComponent<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => m_GameObject.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => m_GameObject.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>(bool includeInactive = false) => m_GameObject.GetComponentInParent<T>(includeInactive);

        internal virtual void OnAttached() { }
        /// <summary>Its GameObject became active in the hierarchy (or it was added to an active one).</summary>
        internal virtual void OnActivated() { }
        internal virtual void OnDeactivated() { }
        internal virtual void OnDestroyed() { }
    }

    public class Behaviour : Component
    {
        [SerializeField] private bool m_Enabled = true;

        public bool enabled
        {
            get => m_Enabled;
            set
            {
                if (m_Enabled == value) return;
                m_Enabled = value;
                OnEnabledChanged();
            }
        }

        public bool isActiveAndEnabled => m_Enabled && m_GameObject != null && m_GameObject.activeInHierarchy;
        internal virtual void OnEnabledChanged() { }
    }

    /// <summary>Position and scale of a GameObject (no rotation: nothing rotates). The hierarchy itself lives on GameObject.</summary>
    public class Transform : Component, IEnumerable
    {
        [SerializeField] private Vector3 m_LocalPosition;
        [SerializeField] private Vector3 m_LocalScale = Vector3.one;

        internal Transform() { }

        internal void CopyFrom(Transform t)
        {
            m_LocalPosition = t.m_LocalPosition;
            m_LocalScale = t.m_LocalScale;
        }

        public Vector3 localPosition { get => m_LocalPosition; set => m_LocalPosition = value; }
        public Vector3 localScale { get => m_LocalScale; set => m_LocalScale = value; }
        public Vector3 lossyScale => parent == null ? m_LocalScale : Vector3.Scale(parent.lossyScale, m_LocalScale);

        public Vector3 position
        {
            get
            {
                var p = parent;
                return p == null ? m_LocalPosition : p.position + Vector3.Scale(p.lossyScale, m_LocalPosition);
            }
            set
            {
                var p = parent;
                m_LocalPosition = p == null ? value : Divide(value - p.position, p.lossyScale);
            }
        }

        private static Vector3 Divide(Vector3 v, Vector3 s) =>
            new Vector3(s.x == 0f ? 0f : v.x / s.x, s.y == 0f ? 0f : v.y / s.y, s.z == 0f ? 0f : v.z / s.z);

        /// <summary>Setting the parent keeps the world position and scale.</summary>
        public Transform parent
        {
            get => m_GameObject.parentGo?.transform;
            set => SetParent(value, true);
        }

        public void SetParent(Transform newParent, bool worldPositionStays = true)
        {
            var go = m_GameObject;
            var target = newParent?.m_GameObject;
            if (target == go.parentGo) return;
            for (var p = target; p != null; p = p.parentGo)
                if (p == go) throw new InvalidOperationException("Cannot parent an object under its own child.");
            Vector3 worldPos = position, worldScale = lossyScale;
            bool was = go.activeInHierarchy;
            go.parentGo?.children.Remove(go);
            go.parentGo = target;
            if (target != null)
            {
                target.children.Add(go);
                EngineHost.SetSceneFlags(go, target.persistent, target.isPrefab);
            }
            if (worldPositionStays)
            {
                position = worldPos;
                m_LocalScale = newParent == null ? worldScale : Divide(worldScale, newParent.lossyScale);
            }
            EngineHost.ActiveChanged(go, was);
        }

        public int childCount => m_GameObject.children.Count;

        /// <summary>A direct child by name; "a/b" walks down a path.</summary>
        public Transform Find(string n)
        {
            var t = this;
            foreach (var part in n.Split('/'))
            {
                Transform next = null;
                foreach (var c in t.m_GameObject.children)
                    if (c.name == part) { next = c.transform; break; }
                if (next == null) return null;
                t = next;
            }
            return t;
        }

        public void Translate(Vector3 translation) => position = position + translation;

        public void DetachChildren()
        {
            foreach (var c in m_GameObject.children.ToArray()) c.transform.SetParent(null, true);
        }

        /// <summary>Enumerates a snapshot of the direct children.</summary>
        public IEnumerator GetEnumerator()
        {
            // The children are copied into an array first, so a foreach still visits every
            // original child even if they are reparented or detached during it. Unity's Transform
            // enumerator reads the live child list by index and can skip children that move.
            var list = new Transform[m_GameObject.children.Count];
            for (int i = 0; i < list.Length; i++) list[i] = m_GameObject.children[i].transform;
            return list.GetEnumerator();
        }
    }

    /// <summary>UI transform with pivot and anchors at the centre: anchoredPosition is the local position.</summary>
    public sealed class RectTransform : Transform
    {
        [SerializeField] private Vector2 m_SizeDelta = new Vector2(100f, 100f);

        public Vector2 sizeDelta { get => m_SizeDelta; set => m_SizeDelta = value; }

        public Vector2 anchoredPosition
        {
            get => localPosition;
            set => localPosition = new Vector3(value.x, value.y, localPosition.z);
        }

        /// <summary>Bottom-left, top-left, top-right, bottom-right. A root Canvas is a screen-space
        /// overlay and covers the screen: (0,0), (0,h), (w,h), (w,0) in pixels.</summary>
        public void GetWorldCorners(Vector3[] fourCornersArray)
        {
            float x0, y0, x1, y1;
            if (parent == null && gameObject.GetComponent<Canvas>() != null)
            {
                x0 = 0f; y0 = 0f; x1 = Screen.width; y1 = Screen.height;
            }
            else
            {
                var p = position;
                var s = lossyScale;
                float hw = m_SizeDelta.x * s.x / 2f, hh = m_SizeDelta.y * s.y / 2f;
                x0 = p.x - hw; x1 = p.x + hw; y0 = p.y - hh; y1 = p.y + hh;
            }
            // An array that is null or has fewer than four elements throws here. Unity instead
            // logs an error and leaves the array as it is.
            fourCornersArray[0] = new Vector3(x0, y0, 0f);
            fourCornersArray[1] = new Vector3(x0, y1, 0f);
            fourCornersArray[2] = new Vector3(x1, y1, 0f);
            fourCornersArray[3] = new Vector3(x1, y0, 0f);
        }
    }
}
