// Part of the UnityEngine stand-in (no Unity counterpart): Object.Instantiate: a deep copy of a GameObject
// and its children with their components' serialized fields, references inside the copied hierarchy
// pointing at the copies; a ScriptableObject or other asset is copied by itself.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    internal static class Cloner
    {
        internal static Object Instantiate(Object original, Transform parent, bool worldStays, Vector3? position, Quaternion? rotation)
        {
            if (Object.IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            var go = original as GameObject ?? (original as Component)?.go;
            if (go == null) return CopyAsset(original);

            var map = new Dictionary<Object, Object>();
            World.suspend++;
            GameObject copy;
            try
            {
                copy = CopyTree(go, map);
                foreach (var pair in map)
                    if (pair.Key is Component c && !(c is Transform)) SerializedFields.CopyFields(c, pair.Value, map);
                copy.name = go.name + "(Clone)";
                var t = copy.tr;
                if (parent != null) World.SetParent(t, parent, false);
                if (position.HasValue) { t.position = position.Value; t.rotation = rotation.Value; }
                else if (parent != null && worldStays) { t.position = go.tr.position; t.rotation = go.tr.rotation; }
            }
            finally { World.suspend--; }
            World.Activate(copy);
            return original is GameObject ? copy : map[original];
        }

        static GameObject CopyTree(GameObject src, Dictionary<Object, Object> map)
        {
            var dst = new GameObject(src.name, src.tr is RectTransform ? new[] { typeof(RectTransform) } : null);
            map[src] = dst;
            map[src.tr] = dst.tr;
            dst.activeSelfValue = src.activeSelfValue;
            dst.tag = src.tag;
            dst.layer = src.layer;
            dst.tr.lp = src.tr.lp;
            dst.tr.lr = src.tr.lr;
            dst.tr.ls = src.tr.ls;
            if (src.tr is RectTransform) SerializedFields.CopyFields(src.tr, dst.tr, null);
            foreach (var c in src.components)
            {
                if (c.destroyed || c is Transform) continue;
                var nc = (Component)Activator.CreateInstance(c.GetType(), true);
                nc.go = dst;
                dst.components.Add(nc);
                if (nc is MonoBehaviour mb) World.scripts.Add(mb);
                if (c is Behaviour b) ((Behaviour)nc).enabledValue = b.enabledValue;
                map[c] = nc;
            }
            foreach (var ch in src.tr.children)
            {
                var cc = CopyTree(ch.go, map);
                World.SetParent(cc.tr, dst.tr, false);
            }
            return dst;
        }

        static Object CopyAsset(Object original)
        {
            var copy = original is ScriptableObject ? (Object)Activator.CreateInstance(original.GetType(), true) : original.Copy();
            SerializedFields.CopyFields(original, copy, null);
            copy.name = original.name + "(Clone)";
            if (copy is ScriptableObject so) World.StartScriptable(so);
            return copy;
        }
    }
}
