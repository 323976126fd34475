using System;
using System.Collections;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// The few helpers every scene builder uses: make an object, add a component with its serialized
    /// fields (set by reflection, as a scene file would), build a prefab-like asset.
    /// </summary>
    public static class Build
    {
        const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        /// <summary>A GameObject under <paramref name="parent"/> at a local position, on a layer.</summary>
        public static GameObject Obj(string name, Transform parent = null, Vector3 position = default, int layer = 0)
        {
            var go = new GameObject(name) { layer = layer };
            if (parent != null) go.transform.SetParent(parent, false);
            go.transform.localPosition = position;
            return go;
        }

        /// <summary>A GameObject under <paramref name="parent"/> (for chaining from a component).</summary>
        public static GameObject Obj(string name, Component parent, Vector3 position = default, int layer = 0)
        {
            return Obj(name, parent.transform, position, layer);
        }

        /// <summary>Adds a component and sets its serialized fields: name, value, name, value...</summary>
        public static T Add<T>(GameObject go, params object[] fields) where T : Component
        {
            return (T)Add(go, typeof(T), fields);
        }

        public static Component Add(GameObject go, Type type, params object[] fields)
        {
            var c = go.GetComponent(type);
            if (c == null || c.GetType() != type) c = go.AddComponent(type);
            for (int i = 0; i + 1 < fields.Length; i += 2) Set(c, (string)fields[i], fields[i + 1]);
            return c;
        }

        /// <summary>Sets a field (public or private, on the type or a base) as serialization would,
        /// converting arrays and lists to the field's element type.</summary>
        public static void Set(object target, string name, object value)
        {
            FieldInfo f = null;
            for (var t = target.GetType(); f == null && t != null; t = t.BaseType)
                f = t.GetField(name, Fields | BindingFlags.DeclaredOnly);
            if (f == null) throw new MissingFieldException(target.GetType().Name, name);
            f.SetValue(target, Convert(value, f.FieldType));
        }

        public static object Get(object target, string name)
        {
            for (var t = target.GetType(); t != null; t = t.BaseType)
            {
                var f = t.GetField(name, Fields | BindingFlags.DeclaredOnly);
                if (f != null) return f.GetValue(target);
            }
            throw new MissingFieldException(target.GetType().Name, name);
        }

        static object Convert(object value, Type type)
        {
            if (value == null || type.IsInstanceOfType(value)) return value;
            if (value is IList list)
            {
                if (type.IsArray)
                {
                    var a = Array.CreateInstance(type.GetElementType(), list.Count);
                    for (int i = 0; i < list.Count; i++) a.SetValue(Convert(list[i], type.GetElementType()), i);
                    return a;
                }
                if (typeof(IList).IsAssignableFrom(type))
                {
                    var l = (IList)Activator.CreateInstance(type);
                    var element = type.IsGenericType ? type.GetGenericArguments()[0] : typeof(object);
                    foreach (var item in list) l.Add(Convert(item, element));
                    return l;
                }
            }
            if (value is GameObject g && typeof(Component).IsAssignableFrom(type)) return g.GetComponent(type);
            if (value is Component c && type == typeof(GameObject)) return c.gameObject;
            if (type.IsEnum) return value is string s ? Enum.Parse(type, s) : Enum.ToObject(type, value);
            return System.Convert.ChangeType(value, type, System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>A prefab-like asset: its objects belong to no scene and get no messages until instantiated.</summary>
        public static GameObject Prefab(string name, Action<GameObject> build)
        {
            return Engine.BuildAsset(() =>
            {
                var go = new GameObject(name);
                build(go);
                return go;
            });
        }

        /// <summary>A UI element anchored to the top centre of its parent, at a position in pixels.</summary>
        public static GameObject Ui(string name, Transform parent, Vector2 position, Vector2 size)
        {
            var go = Obj(name, parent);
            var rect = go.AddComponent<RectTransform>();
            rect.anchorMin = rect.anchorMax = new Vector2(0.5f, 1f);
            rect.sizeDelta = size;
            rect.anchoredPosition = position;
            return go;
        }

        /// <summary>A button that calls onClick (when given), with a text label (its name unless another is given).</summary>
        public static Button UiButton(string name, Transform parent, Vector2 position, Action onClick, string label = null)
        {
            var go = Ui(name, parent, position, new Vector2(240f, 80f));
            Add<Image>(go);
            var button = Add<Button>(go);
            if (onClick != null) button.onClick.AddListener(() => onClick());
            Add<Text>(Ui("Label", go.transform, Vector2.zero, new Vector2(240f, 80f))).text = label ?? name;
            return button;
        }

        /// <summary>A box collider of a size, centred above the object's origin.</summary>
        public static BoxCollider Box(GameObject go, Vector3 size)
        {
            var box = go.AddComponent<BoxCollider>();
            box.size = size;
            box.center = new Vector3(0f, size.y / 2f, 0f);
            return box;
        }

        /// <summary>A ScriptableObject with its fields set: name, value...</summary>
        public static T So<T>(params object[] fields) where T : ScriptableObject
        {
            return (T)So(typeof(T), fields);
        }

        public static ScriptableObject So(Type type, params object[] fields)
        {
            var so = ScriptableObject.CreateInstance(type);
            so.name = type.Name;
            for (int i = 0; i + 1 < fields.Length; i += 2) Set(so, (string)fields[i], fields[i + 1]);
            return so;
        }
    }
}
