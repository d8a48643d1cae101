// Stand-in for the Unity engine's UnityEngine.Object (outside code): names, Unity's null semantics for destroyed
// objects, Instantiate (a copy of the serialized fields, references inside the copied hierarchy pointed at the
// copies), Destroy at the end of the frame, DestroyImmediate, DontDestroyOnLoad and FindObjectsOfType.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public class Object
    {
        static int s_NextInstanceID = 1;

        readonly int m_InstanceID = s_NextInstanceID++;
        string m_Name = "";
        internal bool m_Destroyed;
        internal bool m_DestroyPending;

        public virtual string name
        {
            get { return m_Name; }
            set { m_Name = value; }
        }

        public int GetInstanceID()
        {
            return m_InstanceID;
        }

        public override string ToString()
        {
            return m_Name + " (" + GetType().FullName + ")";
        }

        public override bool Equals(object other)
        {
            return other is Object o ? this == o : other == null && this == null;
        }

        public override int GetHashCode()
        {
            return m_InstanceID;
        }

        static bool IsNull(Object o)
        {
            return ReferenceEquals(o, null) || o.m_Destroyed;
        }

        public static bool operator ==(Object a, Object b)
        {
            if (ReferenceEquals(a, b))
            {
                return true;
            }
            bool aNull = IsNull(a), bNull = IsNull(b);
            if (aNull || bNull)
            {
                return aNull && bNull;
            }
            return false;
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public static implicit operator bool(Object o)
        {
            return !IsNull(o);
        }

        public static void Destroy(Object obj)
        {
            Destroy(obj, 0f);
        }

        public static void Destroy(Object obj, float t)
        {
            if (IsNull(obj) || obj.m_DestroyPending)
            {
                return;
            }
            obj.m_DestroyPending = t <= 0f;
            EngineHost.ScheduleDestroy(obj, t);
        }

        public static void DestroyImmediate(Object obj)
        {
            DestroyImmediate(obj, false);
        }

        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
        {
            if (IsNull(obj))
            {
                return;
            }
            // allowDestroyingAssets is ignored, so an asset is destroyed here whatever its value,
            // while Unity refuses to destroy an asset unless it is true.
            EngineHost.DestroyNow(obj);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go != null)
            {
                go.transform.root.gameObject.m_DontDestroyOnLoad = true;
            }
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return FindObjectsOfType(typeof(T)).Cast<T>().ToArray();
        }

        public static Object[] FindObjectsOfType(Type type)
        {
            return EngineHost.FindLive(type, false).ToArray();
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return (T)FindObjectOfType(typeof(T));
        }

        public static Object FindObjectOfType(Type type)
        {
            return EngineHost.FindLive(type, false).FirstOrDefault();
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Cloner.Clone(original, null, null);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return (T)Cloner.Clone(original, position, rotation);
        }
    }

    // Copies a GameObject hierarchy the way Unity's Instantiate does: new objects built by their constructors,
    // then the serialized fields (public or [SerializeField], of serializable types) copied over; references to
    // objects inside the copied hierarchy point at the copies.
    static class Cloner
    {
        public static Object Clone(Object original, Vector3? position, Quaternion? rotation)
        {
            if (original == null)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            GameObject sourceRoot = original as GameObject ?? (original as Component)?.gameObject;
            if (sourceRoot == null)
            {
                return CloneAsset(original);
            }
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject copy;
            EngineHost.BeginDeferredActivation();
            try
            {
                copy = CloneHierarchy(sourceRoot, null, map);
                foreach (var pair in map.ToList())
                {
                    if (pair.Key is Component source && !(source is Transform))
                    {
                        CopyFields(source, pair.Value, map);
                    }
                }
                copy.name = sourceRoot.name + "(Clone)";
                if (position.HasValue)
                {
                    copy.transform.position = position.Value;
                }
                if (rotation.HasValue)
                {
                    copy.transform.rotation = rotation.Value;
                }
            }
            finally
            {
                EngineHost.EndDeferredActivation();
            }
            return (Object)map[original];
        }

        static GameObject CloneHierarchy(GameObject source, Transform parent, Dictionary<object, object> map)
        {
            var go = new GameObject(source.name);
            go.tag = source.tag;
            go.layer = source.layer;
            go.m_ActiveSelf = source.m_ActiveSelf;
            map[source] = go;
            map[source.transform] = go.transform;
            Transform st = source.transform;
            if (parent != null)
            {
                go.transform.SetParent(parent, false);
            }
            go.transform.localPosition = st.localPosition;
            go.transform.localRotation = st.localRotation;
            go.transform.localScale = st.localScale;
            foreach (Component c in source.m_Components)
            {
                if (c is Transform)
                {
                    continue;
                }
                Component nc = go.AddComponentInternal(c.GetType(), false);
                if (c is Behaviour b)
                {
                    ((Behaviour)nc).m_Enabled = b.m_Enabled;
                }
                map[c] = nc;
            }
            foreach (Transform child in st.m_Children.ToArray())
            {
                CloneHierarchy(child.gameObject, go.transform, map);
            }
            return go;
        }

        static Object CloneAsset(Object original)
        {
            // Every instance field, private and non-serialized ones included, is copied as is
            // here, so the clone shares reference-type fields with the original; Unity's
            // Instantiate carries over only serialized data.
            var copy = (Object)RuntimeHelpers.GetUninitializedObject(original.GetType());
            foreach (FieldInfo f in AllFields(original.GetType()))
            {
                f.SetValue(copy, f.GetValue(original));
            }
            copy.m_Destroyed = false;
            copy.name = original.name + "(Clone)";
            return copy;
        }

        static IEnumerable<FieldInfo> AllFields(Type t)
        {
            for (; t != null && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    yield return f;
                }
            }
        }

        static readonly Assembly s_EngineAssembly = typeof(Object).Assembly;

        static void CopyFields(object source, object target, Dictionary<object, object> map)
        {
            for (Type t = source.GetType(); t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                bool engineType = t.Assembly == s_EngineAssembly;
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (engineType ? f.IsDefined(typeof(NonSerializedAttribute)) : !IsSerialized(f))
                    {
                        continue;
                    }
                    f.SetValue(target, CopyValue(f.GetValue(source), map, engineType));
                }
            }
        }

        static bool IsSerialized(FieldInfo f)
        {
            if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute)) || !(f.IsPublic || f.IsDefined(typeof(SerializeField))))
            {
                return false;
            }
            return IsSerializableType(f.FieldType);
        }

        static bool IsSerializableType(Type t)
        {
            if (t.IsArray)
            {
                // Nested arrays and lists count as serializable here, though Unity does not
                // serialize an array or list whose elements are themselves arrays or lists.
                return t.GetArrayRank() == 1 && IsSerializableType(t.GetElementType());
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                return IsSerializableType(t.GetGenericArguments()[0]);
            }
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t))
            {
                return true;
            }
            if (t.IsGenericType || t.IsInterface || t.IsAbstract || typeof(Delegate).IsAssignableFrom(t))
            {
                return false;
            }
            return t.Assembly == s_EngineAssembly || t.IsDefined(typeof(SerializableAttribute), false);
        }

        static object CopyValue(object value, Dictionary<object, object> map, bool engineType)
        {
            switch (value)
            {
                // A null value stays null here; for a field of a [Serializable] class type,
                // Unity's serializer gives the copy a new instance, because it does not keep null
                // there.
                case null:
                    return null;
                case string _:
                    return value;
                case Object o:
                    return map.TryGetValue(o, out object mapped) ? mapped : o;
                case Array array:
                {
                    Array copy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                    for (int i = 0; i < array.Length; i++)
                    {
                        copy.SetValue(CopyValue(array.GetValue(i), map, engineType), i);
                    }
                    return copy;
                }
                case IList list when value.GetType().IsGenericType && value.GetType().GetGenericTypeDefinition() == typeof(List<>):
                {
                    var copy = (IList)Activator.CreateInstance(value.GetType());
                    foreach (object item in list)
                    {
                        copy.Add(CopyValue(item, map, engineType));
                    }
                    return copy;
                }
            }
            Type t = value.GetType();
            if (t.IsPrimitive || t.IsEnum || engineType || typeof(Delegate).IsAssignableFrom(t) || !t.IsDefined(typeof(SerializableAttribute), false))
            {
                return value;
            }
            // The copy takes the runtime type of the value, while Unity serializes by the field's
            // declared type, so a derived instance comes back as the declared type.
            object clone = t.IsValueType ? value : RuntimeHelpers.GetUninitializedObject(t);
            if (!t.IsValueType)
            {
                ConstructorInfo ctor = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
                if (ctor != null)
                {
                    clone = ctor.Invoke(null);
                }
            }
            for (Type bt = t; bt != null && bt != typeof(object) && bt != typeof(ValueType); bt = bt.BaseType)
            {
                foreach (FieldInfo f in bt.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (IsSerialized(f))
                    {
                        f.SetValue(clone, CopyValue(f.GetValue(value), map, false));
                    }
                }
            }
            return clone;
        }
    }
}
