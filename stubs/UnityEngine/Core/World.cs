// Part of the UnityEngine stand-in (no Unity counterpart): the live objects, their scenes and the
// lifecycle rules (Awake/OnEnable when active, OnDisable, OnDestroy, deferred Destroy).
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    internal static class World
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> scripts = new List<MonoBehaviour>();
        internal static readonly List<ScriptableObject> scriptables = new List<ScriptableObject>();
        static readonly List<KeyValuePair<Object, double>> pendingDestroy = new List<KeyValuePair<Object, double>>();
        internal static int suspend, assetDepth;
        internal static SceneData loadingScene;

        internal static void Clear()
        {
            objects.Clear(); scripts.Clear(); scriptables.Clear(); pendingDestroy.Clear();
            suspend = 0; assetDepth = 0; loadingScene = null;
        }

        internal static void Register(GameObject go)
        {
            objects.Add(go);
            if (assetDepth > 0) return;
            go.sceneData = loadingScene ?? SceneManager.Active();
            go.sceneData.roots.Add(go.tr);
        }

        internal static IEnumerable<GameObject> AllGameObjects()
        {
            foreach (var g in objects.ToArray()) if (!g.destroyed && g.sceneData != null) yield return g;
        }

        internal static List<Transform> RootList(GameObject go)
        {
            return go.sceneData != null ? go.sceneData.roots : new List<Transform>();
        }

        #region components and activation

        internal static Component AddComponent(GameObject go, Type type, bool wake)
        {
            if (Object.IsNull(go)) throw new MissingReferenceException("The GameObject has been destroyed.");
            if (type == typeof(Transform)) return go.tr;
            if (type == typeof(RectTransform)) return MakeRect(go);
            if (type.IsAbstract || !typeof(Component).IsAssignableFrom(type))
            {
                Debug.LogError("AddComponent with a type that cannot be added: " + type);
                return null;
            }
            // Only m_Type0 of each RequireComponent is added here, while Unity also adds the
            // second and third types that the attribute can name.
            foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (go.GetComponent(rc.m_Type0) == null) AddComponent(go, rc.m_Type0, wake);
            var c = (Component)Activator.CreateInstance(type, true);
            c.go = go;
            go.components.Add(c);
            SerializedFields.InitFields(c);
            if (c is MonoBehaviour mb) scripts.Add(mb);
            if (wake && suspend == 0 && go.activeInHierarchy) Wake(c);
            return c;
        }

        static RectTransform MakeRect(GameObject go)
        {
            if (go.tr is RectTransform r) return r;
            var old = go.tr;
            r = new RectTransform { go = go, parentTr = old.parentTr, lr = old.lr, ls = old.ls };
            r.localPosition = old.lp;
            var sib = old.Siblings;
            sib[sib.IndexOf(old)] = r;
            foreach (var ch in old.children) { ch.parentTr = r; r.children.Add(ch); }
            old.children.Clear();
            go.tr = r;
            go.components[0] = r;
            old.destroyed = true;
            return r;
        }

        internal static void Wake(Component c)
        {
            var b = c as Behaviour;
            if (b == null || b.destroyed || !b.go.activeInHierarchy) return;
            if (!b.awoken)
            {
                b.awoken = true;
                if (b is MonoBehaviour m) Messages.Call(m, "Awake");
                if (b.destroyed || !b.go.activeInHierarchy) return;
            }
            if (b.enabledValue && !b.enabledCalled)
            {
                b.enabledCalled = true;
                if (b is MonoBehaviour m) Messages.Call(m, "OnEnable");
            }
        }

        static void Sleep(Component c)
        {
            if (c is Behaviour b && b.enabledCalled)
            {
                b.enabledCalled = false;
                if (b is MonoBehaviour m) Messages.Call(m, "OnDisable");
            }
        }

        internal static void Activate(GameObject g)
        {
            if (suspend > 0 || g.destroyed || !g.activeInHierarchy) return;
            foreach (var c in g.components.ToArray()) if (!c.destroyed) Wake(c);
            foreach (var ch in g.tr.children.ToArray()) if (ch.go.activeSelfValue) Activate(ch.go);
        }

        internal static void Deactivate(GameObject g)
        {
            if (suspend > 0) return;
            foreach (var c in g.components.ToArray())
            {
                Sleep(c);
                if (c is MonoBehaviour m) Coroutines.Stop(m, x => true);
            }
            foreach (var ch in g.tr.children.ToArray()) if (ch.go.activeSelfValue) Deactivate(ch.go);
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (suspend > 0 || b.go == null || b.destroyed || !b.go.activeInHierarchy) return;
            if (b.enabledValue) Wake(b);
            else Sleep(b);
        }

        internal static void StartScriptable(ScriptableObject so)
        {
            scriptables.Add(so);
            Messages.Call(so, "Awake");
            Messages.Call(so, "OnEnable");
        }

        #endregion

        #region hierarchy

        internal static void SetParent(Transform t, Transform p, bool worldPositionStays)
        {
            if (p == t.parentTr) return;
            if (p != null && p.IsChildOf(t)) { Debug.LogError("Cannot make a Transform a child of its own descendant."); return; }
            bool was = t.go.activeInHierarchy;
            Vector3 pos = t.position, scale = t.lossyScale;
            Quaternion rot = t.rotation;
            t.Siblings.Remove(t);
            t.parentTr = p;
            var sd = p != null ? p.go.sceneData : t.go.sceneData;
            if (sd != t.go.sceneData) SetScene(t, sd);
            t.Siblings.Add(t);
            if (worldPositionStays)
            {
                t.position = pos;
                t.rotation = rot;
                if (p != null)
                {
                    var ps = p.lossyScale;
                    t.localScale = new Vector3(ps.x == 0 ? scale.x : scale.x / ps.x, ps.y == 0 ? scale.y : scale.y / ps.y, ps.z == 0 ? scale.z : scale.z / ps.z);
                }
                else t.localScale = scale;
            }
            bool now = t.go.activeInHierarchy;
            if (!was && now) Activate(t.go);
            else if (was && !now) Deactivate(t.go);
            if (t is RectTransform r && now && suspend == 0) r.DimensionsChanged();
        }

        static void SetScene(Transform t, SceneData sd)
        {
            t.go.sceneData = sd;
            foreach (var c in t.children) SetScene(c, sd);
        }

        internal static void MoveToScene(GameObject go, SceneData sd)
        {
            if (go.tr.parentTr != null) { Debug.LogError("Gameobject is not a root in a scene"); return; }
            if (go.sceneData == sd) return;
            go.tr.Siblings.Remove(go.tr);
            SetScene(go.tr, sd);
            sd.roots.Add(go.tr);
        }

        internal static void DontDestroyOnLoad(Object target)
        {
            var go = target as GameObject ?? (target as Component)?.go;
            if (Object.IsNull(go) || go.sceneData == null) return;
            if (go.tr.parentTr != null) { Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects."); return; }
            MoveToScene(go, SceneManager.DontDestroy());
        }

        internal static GameObject Find(string name)
        {
            var parts = name.Split('/');
            bool rooted = name.StartsWith("/");
            foreach (var g in AllGameObjects())
            {
                if (!g.activeInHierarchy) continue;
                var t = g.tr;
                int i = parts.Length - 1;
                for (; i >= 0 && parts[i] != "" && t != null; i--, t = t.parentTr)
                    if (t.go.name != parts[i]) break;
                if (i < 0 || (parts[i] == "" && i == 0 && rooted && t == null)) return g;
            }
            return null;
        }

        internal static List<Object> FindAll(Type type, bool includeInactive)
        {
            var list = new List<Object>();
            if (typeof(ScriptableObject).IsAssignableFrom(type) || type == typeof(Object))
                foreach (var so in scriptables) if (!so.destroyed && type.IsInstanceOfType(so)) list.Add(so);
            foreach (var g in AllGameObjects())
            {
                if (!includeInactive && !g.activeInHierarchy) continue;
                if (type.IsInstanceOfType(g)) list.Add(g);
                foreach (var c in g.components) if (!c.destroyed && type.IsInstanceOfType(c)) list.Add(c);
            }
            return list;
        }

        #endregion

        #region destroy

        internal static void Destroy(Object obj, float t)
        {
            if (Object.IsNull(obj) || obj.destroyPending) return;
            obj.destroyPending = true;
            pendingDestroy.Add(new KeyValuePair<Object, double>(obj, Time.timeValue + t));
        }

        internal static void ProcessDestroy()
        {
            for (int i = 0; i < pendingDestroy.Count; i++)
            {
                var p = pendingDestroy[i];
                if (p.Value > Time.timeValue) continue;
                pendingDestroy.RemoveAt(i--);
                p.Key.destroyPending = false;
                DestroyNow(p.Key);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (Object.IsNull(obj)) return;
            if (obj is GameObject g)
            {
                if (g.activeInHierarchy) Deactivate(g);
                g.tr.Siblings.Remove(g.tr);
                Kill(g);
            }
            else if (obj is Component c)
            {
                if (c is Transform) { Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead."); return; }
                // Unity refuses, with an error, to destroy a component that another component on
                // the same object requires through RequireComponent, but this stub removes it
                // without that check.
                Sleep(c);
                KillComponent(c);
                c.go.components.Remove(c);
            }
            else
            {
                if (obj is ScriptableObject so)
                {
                    Messages.Call(so, "OnDisable");
                    Messages.Call(so, "OnDestroy");
                    scriptables.Remove(so);
                }
                obj.destroyed = true;
            }
        }

        static void Kill(GameObject g)
        {
            foreach (var ch in g.tr.children.ToArray()) Kill(ch.go);
            foreach (var c in g.components.ToArray()) KillComponent(c);
            g.destroyed = true;
            objects.Remove(g);
        }

        static void KillComponent(Component c)
        {
            if (c is MonoBehaviour m)
            {
                Coroutines.Stop(m, x => true);
                if (m.awoken) Messages.Call(m, "OnDestroy");
                scripts.Remove(m);
            }
            c.destroyed = true;
        }

        #endregion
    }
}
