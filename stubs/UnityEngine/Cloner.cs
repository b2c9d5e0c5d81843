// Stand-in for the Unity engine: Instantiate. Copies the hierarchy and the serialized fields of
// its components (engine components: all their fields; scripts: public and [SerializeField]
// ones), with references into the copied hierarchy pointed at the copies. Runtime event
// listeners are not copied, as in Unity.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    static class Cloner
    {
        internal static Object Clone(Object original, Transform parent)
        {
            if (original is Component comp)
            {
                var go = (GameObject)Clone(comp.gameObject, parent);
                return go.GetComponent(comp.GetType());
            }
            // Any other object is copied with MemberwiseClone here, so its reference fields stay
            // shared with the original and its name gets no "(Clone)" suffix; Unity copies the
            // serialized data into a new object and appends "(Clone)" to the name.
            if (!(original is GameObject src)) return (Object)typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(original, null);

            var map = new Dictionary<Object, Object>();
            var made = new List<GameObject>();
            GameObject copy = CopyTree(src, map, made);
            copy.name = src.name + "(Clone)";
            foreach (var pair in map)
                if (pair.Key is Component from) CopyFields(from, pair.Value, map);

            Transform t = copy.transform;
            if (parent == null)
            {
                t.localPosition = src.transform.position;
                t.localRotation = src.transform.rotation;
            }
            if (parent != null) { t.parentTransform = parent; parent.children.Add(t); }
            if (Engine.BuildingAsset) return copy;
            foreach (var go in made)
            {
                go.isAsset = false;
                foreach (var c in go.components) Engine.Register(c);
            }
            if (parent == null) Engine.AddRoot(copy);
            // Only Awake is sent to the copies here, while Unity also sends OnEnable to each
            // enabled behaviour right after its Awake.
            foreach (var go in made)
                foreach (var c in go.components.ToArray())
                    if (go.activeInHierarchy) Engine.Awaken(c);
            return copy;
        }

        static GameObject CopyTree(GameObject src, Dictionary<Object, Object> map, List<GameObject> made)
        {
            var go = new GameObject(true) { name = src.name, tag = src.tag, layer = src.layer };
            made.Add(go);
            map[src] = go;
            foreach (var c in src.components)
            {
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                go.Attach(copy);
                map[c] = copy;
            }
            if (!src.activeSelf) go.SetActive(false);
            foreach (Transform child in src.transform.children)
            {
                var childCopy = CopyTree(child.gameObject, map, made);
                childCopy.transform.parentTransform = go.transform;
                go.transform.children.Add(childCopy.transform);
            }
            return go;
        }

        static readonly Assembly engine = typeof(Object).Assembly;

        static void CopyFields(object from, object to, Dictionary<Object, Object> map)
        {
            for (var type = from.GetType(); type != null && type != typeof(object); type = type.BaseType)
                foreach (var f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsNotSerialized || f.IsInitOnly || typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
                    bool serialized = type.Assembly == engine || f.IsPublic || f.IsDefined(typeof(SerializeField), false);
                    if (!serialized) continue;
                    if (!Copyable(f.FieldType)) continue;
                    f.SetValue(to, CopyValue(f.GetValue(from), map));
                }
        }

        static bool Copyable(Type t) =>
            t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || typeof(UnityEventBase).IsAssignableFrom(t)
            || t.IsArray || t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) || t.IsDefined(typeof(SerializableAttribute), false);

        static object CopyValue(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out var m) ? m : o;
                case string _: return value;
                case UnityEventBase e: return Activator.CreateInstance(e.GetType());
            }
            var type = value.GetType();
            if (type.IsValueType) return value;
            if (value is Array arr)
            {
                var copy = Array.CreateInstance(type.GetElementType(), arr.Length);
                for (int i = 0; i < arr.Length; i++) copy.SetValue(CopyValue(arr.GetValue(i), map), i);
                return copy;
            }
            if (value is IList list)
            {
                var copy = (IList)Activator.CreateInstance(type);
                foreach (var item in list) copy.Add(CopyValue(item, map));
                return copy;
            }
            var obj = Activator.CreateInstance(type, true);
            CopyFields(value, obj, map);
            return obj;
        }
    }
}
