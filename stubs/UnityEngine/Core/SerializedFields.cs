// Part of the UnityEngine stand-in (no Unity counterpart): the engine's serialization rules as far as the
// game sees them: which fields are serialized, filling null serialized fields as a load does, and
// copying serialized fields when an object is instantiated.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class SerializedFields
    {
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Dictionary<(Type, bool), List<FieldInfo>> cache = new Dictionary<(Type, bool), List<FieldInfo>>();
        static readonly object Skip = new object();

        /// <summary>The fields Unity serializes: public or [SerializeField], not static, const, readonly or [NonSerialized].
        /// When copying, for the stand-in's own engine types every instance field that is not [NonSerialized] counts,
        /// as their state is native in Unity.</summary>
        internal static List<FieldInfo> Fields(Type type, bool copying)
        {
            if (cache.TryGetValue((type, copying), out var list)) return list;
            list = new List<FieldInfo>();
            bool engine = copying && type.Assembly == typeof(Object).Assembly;
            for (var t = type; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(Flags))
                {
                    if (f.IsNotSerialized || f.IsLiteral || typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
                    if (engine ? !f.IsInitOnly : (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && !f.IsInitOnly)
                        list.Add(f);
                }
            cache[(type, copying)] = list;
            return list;
        }

        static bool IsSerializableClass(Type t)
        {
            return t.IsClass && !t.IsAbstract && t != typeof(string) && !typeof(Object).IsAssignableFrom(t)
                && t.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(t)
                && t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null;
        }

        static bool IsList(Type t) { return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>); }

        /// <summary>Fills null serialized fields of [Serializable] class, list, array and string type, as loading does.</summary>
        internal static void InitFields(object o) { InitFields(o, 0); }

        static void InitFields(object o, int depth)
        {
            if (depth > 7) return;
            foreach (var f in Fields(o.GetType(), false))
            {
                var ft = f.FieldType;
                if (f.GetValue(o) != null) continue;
                if (ft == typeof(string)) f.SetValue(o, "");
                else if (ft.IsArray && ft.GetArrayRank() == 1) f.SetValue(o, Array.CreateInstance(ft.GetElementType(), 0));
                else if (IsList(ft)) f.SetValue(o, Activator.CreateInstance(ft));
                else if (IsSerializableClass(ft))
                {
                    var v = Activator.CreateInstance(ft, true);
                    InitFields(v, depth + 1);
                    f.SetValue(o, v);
                }
            }
        }

        /// <summary>Copies the serialized fields of <paramref name="from"/> into <paramref name="to"/>; object references found in
        /// <paramref name="map"/> are replaced by their copies.</summary>
        internal static void CopyFields(object from, object to, Dictionary<Object, Object> map)
        {
            (from as ISerializationCallbackReceiver)?.OnBeforeSerialize();
            foreach (var f in Fields(from.GetType(), true)) Set(f, to, CopyValue(f.GetValue(from), map, 0));
            (to as ISerializationCallbackReceiver)?.OnAfterDeserialize();
        }

        static object CopyValue(object v, Dictionary<Object, Object> map, int depth)
        {
            if (v == null || v is string || depth > 7) return v;
            if (v is Object o) return map != null && map.TryGetValue(o, out var c) ? c : o;
            var t = v.GetType();
            if (t.IsPrimitive || t.IsEnum) return v;
            if (t.IsValueType)
            {
                if (t.Assembly == typeof(Object).Assembly || t.Assembly == typeof(object).Assembly) return v;
                var box = Activator.CreateInstance(t);
                foreach (var f in Fields(t, true)) Set(f, box, CopyValue(f.GetValue(v), map, depth + 1));
                return box;
            }
            if (t.IsArray && t.GetArrayRank() == 1)
            {
                var a = (Array)v;
                var r = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) r.SetValue(Value(CopyValue(a.GetValue(i), map, depth + 1)), i);
                return r;
            }
            if (IsList(t))
            {
                var r = (IList)Activator.CreateInstance(t);
                foreach (var e in (IList)v) r.Add(Value(CopyValue(e, map, depth + 1)));
                return r;
            }
            if (IsSerializableClass(t))
            {
                var r = Activator.CreateInstance(t, true);
                (v as ISerializationCallbackReceiver)?.OnBeforeSerialize();
                foreach (var f in Fields(t, true)) Set(f, r, CopyValue(f.GetValue(v), map, depth + 1));
                (r as ISerializationCallbackReceiver)?.OnAfterDeserialize();
                return r;
            }
            return t.Assembly == typeof(Object).Assembly ? v : Skip;
        }

        static object Value(object v) { return v == Skip ? null : v; }
        static void Set(FieldInfo f, object target, object v) { if (v != Skip) f.SetValue(target, v); }
    }
}
