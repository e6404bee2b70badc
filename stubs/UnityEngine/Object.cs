// Stand-in for the Unity engine: Object, GameObject, Component, Transform, Behaviour, MonoBehaviour, Renderer and Collider.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        // Fields marked NonSerialized are engine state: Instantiate does not copy them.
        [NonSerialized] internal bool destroyed;
        [NonSerialized] string objectName = "";

        public virtual string name
        {
            get { return objectName; }
            set { objectName = value; }
        }

        // Unity's null rule: a destroyed object equals null.
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a.destroyed;
            bool bNull = b is null || b.destroyed;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public override bool Equals(object other)
        {
            return base.Equals(other);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public static Object Instantiate(Object original)
        {
            GameObject source = original is Component component ? component.gameObject : original as GameObject;
            // Any Object that is neither a GameObject nor a Component, such as a Material, throws
            // here. Unity clones it.
            if (source == null)
                throw new ArgumentException("The Object you want to instantiate is null.");
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            GameObject clone = CloneTree(source, null, map);
            clone.name = source.name + "(Clone)";
            foreach (KeyValuePair<Object, Object> pair in map)
            {
                if (!(pair.Key is Component) || pair.Key is Transform)
                    continue;
                for (Type t = pair.Key.GetType(); t != null; t = t.BaseType)
                {
                    // Every field not marked NonSerialized is copied, private ones included. Unity
                    // copies only public fields and those marked SerializeField.
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if ((f.Attributes & FieldAttributes.NotSerialized) != 0)
                            continue;
                        object value = f.GetValue(pair.Key);
                        if (value is Object o && map.TryGetValue(o, out Object inClone))
                            value = inClone;
                        f.SetValue(pair.Value, value);
                    }
                }
            }
            Player.SyncTree(clone);
            return original is GameObject ? clone : map[original];
        }

        static GameObject CloneTree(GameObject source, Transform parent, Dictionary<Object, Object> map)
        {
            var go = new GameObject(source.name);
            go.selfActive = source.selfActive;
            map[source] = go;
            map[source.transform] = go.transform;
            go.transform.localPosition = source.transform.localPosition;
            go.transform.localEulerAngles = source.transform.localEulerAngles;
            if (parent is not null)
            {
                go.transform.parentTransform = parent;
                parent.children.Add(go.transform);
            }
            foreach (Component c in source.components)
            {
                if (!(c is Transform))
                    map[c] = go.Attach(c.GetType());
            }
            foreach (Transform child in source.transform.children)
                CloneTree(child.gameObject, go.transform, map);
            return go;
        }

        public static Object FindObjectOfType(Type type)
        {
            foreach (GameObject go in Player.objects)
            {
                if (!go.activeInHierarchy)
                    continue;
                foreach (Component c in go.components)
                {
                    if (type.IsInstanceOfType(c))
                        return c;
                }
            }
            return null;
        }

        /// <summary>
        /// Does nothing in this stub. In Unity the object survives the next scene load.
        /// </summary>
        public static void DontDestroyOnLoad(Object target)
        {
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool selfActive = true;
        readonly Transform trans;

        public GameObject(string name = "GameObject")
        {
            this.name = name;
            trans = (Transform)Attach(typeof(Transform));
            Player.objects.Add(this);
        }

        public Transform transform
        {
            get { return trans; }
        }

        public bool activeSelf
        {
            get { return selfActive; }
        }

        public bool activeInHierarchy
        {
            get { return !destroyed && selfActive && (trans.parentTransform is null || trans.parentTransform.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            if (selfActive == value)
                return;
            selfActive = value;
            Player.SyncTree(this);
        }

        public T GetComponent<T>()
        {
            return (T)(object)GetComponent(typeof(T));
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in components)
            {
                if (type.IsInstanceOfType(c))
                    return c;
            }
            return null;
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type componentType)
        {
            Component c = Attach(componentType);
            if (c is MonoBehaviour b)
                Player.Sync(b);
            return c;
        }

        internal Component Attach(Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            c.owner = this;
            components.Add(c);
            return c;
        }

        public static GameObject Find(string name)
        {
            foreach (GameObject go in Player.objects)
            {
                // Only the whole name matches. Unity also reads a name containing '/' as a path
                // down the hierarchy.
                if (go.name == name && go.activeInHierarchy)
                    return go;
            }
            return null;
        }

        // Calls the method, public or not, on every MonoBehaviour of an active object; a value goes to
        // a one-parameter method that takes it, else it is ignored, as Unity does.
        public void SendMessage(string methodName, object value = null)
        {
            bool received = false;
            if (activeInHierarchy)
            {
                foreach (Component c in components.ToArray())
                {
                    if (!(c is MonoBehaviour) || c.destroyed)
                        continue;
                    MethodInfo m = value == null ? null : Player.FindMethod(c.GetType(), methodName, value.GetType());
                    object[] args = m == null ? null : new object[] { value };
                    if (m == null)
                        m = Player.FindMethod(c.GetType(), methodName, null);
                    if (m == null)
                        continue;
                    received = true;
                    Player.Invoke(c, m, args);
                }
            }
            if (!received)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }
    }

    public class Component : Object
    {
        [NonSerialized] internal GameObject owner;

        public GameObject gameObject
        {
            get { return owner; }
        }

        public Transform transform
        {
            get { return owner?.transform; }
        }

        public override string name
        {
            get { return owner?.name; }
            set { owner.name = value; }
        }

        public T GetComponent<T>()
        {
            return owner.GetComponent<T>();
        }
    }

    public class Transform : Component
    {
        internal Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();
        Vector3 euler;

        protected Transform()
        {
        }

        public Vector3 localPosition { get; set; }

        public Vector3 position
        {
            // Only the local positions up the chain are added. Unity also applies each parent's
            // rotation and scale.
            get { return parentTransform is null ? localPosition : parentTransform.position + localPosition; }
        }

        public Vector3 localEulerAngles
        {
            get { return euler; }
            set { euler = new Vector3(Wrap(value.x), Wrap(value.y), Wrap(value.z)); }
        }

        static float Wrap(float angle)
        {
            angle %= 360f;
            return angle < 0 ? angle + 360f : angle;
        }

        public void Rotate(Vector3 eulers)
        {
            localEulerAngles = euler + eulers;
        }

        public Transform parent
        {
            get { return parentTransform; }
            // Unity's parent setter keeps the world position. Here, as in SetParent, the local
            // position stays.
            set { SetParent(value); }
        }

        // Keeps localPosition (the contract's rule); activation follows the new parent.
        public void SetParent(Transform newParent)
        {
            for (Transform t = newParent; t is not null; t = t.parentTransform)
            {
                if (ReferenceEquals(t, this))
                    return;
            }
            parentTransform?.children.Remove(this);
            parentTransform = newParent;
            newParent?.children.Add(this);
            Player.SyncTree(gameObject);
        }

        public int childCount
        {
            get { return children.Count; }
        }

        public Transform GetChild(int index)
        {
            return children[index];
        }
    }

    public class Behaviour : Component
    {
    }

    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool awoken, started, live;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return Player.StartCoroutine(this, routine, null);
        }

        public Coroutine StartCoroutine(string methodName)
        {
            MethodInfo m = Player.FindMethod(GetType(), methodName, null);
            if (m == null || !typeof(IEnumerator).IsAssignableFrom(m.ReturnType))
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            return Player.StartCoroutine(this, (IEnumerator)m.Invoke(this, null), methodName);
        }

        public void StopCoroutine(string methodName)
        {
            Player.StopCoroutines(this, methodName);
        }
    }

    public class Renderer : Component
    {
        Material shared;
        [NonSerialized] bool ownsMaterial;

        public Material sharedMaterial
        {
            get { return shared; }
            set
            {
                shared = value;
                ownsMaterial = false;
            }
        }

        // The first use gives this renderer its own copy, so a shared material is never changed.
        public Material material
        {
            get
            {
                if (!ownsMaterial && shared is not null)
                {
                    shared = new Material(shared) { name = shared.name + " (Instance)" };
                    ownsMaterial = true;
                }
                return shared;
            }
            set { sharedMaterial = value; }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class Collider : Component
    {
    }

    public class BoxCollider : Collider
    {
    }
}
