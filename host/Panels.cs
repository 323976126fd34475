using System;
using System.Collections.Generic;
using System.Reflection;
using DallaVo.DataManagement;
using DallaVo.Ui;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Host
{
    /// <summary>
    /// The UI panel scenes in their plainest working form: a root with the UiPanel, its event system and
    /// canvas, and a UiDataStorage whose asset holds the panel's node (a UiDataStorageNodePanel) and one
    /// node for each node field it names (identifier = field name). Lists get a cell element holding the
    /// panel's prototype nodes (the fields named with the cell prefix). Selectors and texts get their populators;
    /// nothing draws them: show prints them.
    /// </summary>
    public static class Panels
    {
        const int MaxDepth = 3;

        /// <summary>Registers the scene <paramref name="sceneName"/> holding a panel of <paramref name="panelType"/>.</summary>
        /// <param name="configure">Sets what a scene would set beyond the defaults (e.g. a list of lists), before the cells are made.</param>
        public static void Register(string sceneName, Type panelType, string cellPrefix = null, Action<UiDataStorageNode, List<DataStorageNode>> configure = null)
        {
            Engine.RegisterScene(sceneName, () =>
            {
                var nodes = new List<DataStorageNode>();
                var panel = (UiDataStorageNode)MakeNode(panelType, panelType.Name, nodes, MaxDepth);
                Fill(panel, "", nodes, 0);
                configure?.Invoke(panel, nodes);
                if (cellPrefix != null)
                    foreach (var node in nodes.ToArray())
                        if (node is UiDataStorageNodeList list && list.element == null)
                            list.element = Cell(list.identifier + ".cell", cellPrefix, nodes);

                var root = Build.Obj(sceneName);
                var eventSystem = Build.Obj("EventSystem", root.transform);
                var canvas = Build.Add<Canvas>(Build.Obj("Canvas", root.transform));
                foreach (var node in nodes)
                    if (node is UiDataStorageNodeSelector selector && !IsPrototype(selector, nodes))
                        SelectorAnimation(selector, canvas.transform);
                    else if (node is UiDataStorageNodeTextCommon text && !IsPrototype(text, nodes))
                        TextPopulator(text, canvas.transform);
                var storage = Build.Add<UiDataStorage>(root, "asset", GameData.Asset<UiDataStorageAsset>(nodes));
                Build.Add<UiPanel>(root, "dataStorage", storage, "eventSystem", Build.Add<EventSystem>(eventSystem),
                    "canvases", new[] { canvas });
            });
        }

        static bool IsPrototype(UiDataStorageNode node, List<DataStorageNode> nodes)
        {
            return nodes.Exists(n => n is UiDataStorageNodeCell cell && Array.IndexOf(cell.components, node) >= 0);
        }

        /// <summary>The selector's animation populator, as a panel scene has: each state plays a short clip,
        /// and the selector hears that the state started and, when the clip ends, completed.</summary>
        static void SelectorAnimation(UiDataStorageNodeSelector selector, Transform parent)
        {
            var go = Build.Obj(selector.identifier, parent);
            var stateType = typeof(UiSelectorPopulatorAnimation).GetNestedType("State", BindingFlags.NonPublic);
            var states = Array.CreateInstance(stateType, selector.StateStringList.Length);
            for (int i = 0; i < states.Length; i++)
            {
                var clip = new AnimationClip { name = selector.identifier + "_" + selector.StateStringList[i] };
                clip.SetCurve("", typeof(CanvasGroup), "m_Alpha", AnimationCurve.Linear(0f, 0f, 0.25f, 1f));
                var state = Activator.CreateInstance(stateType, true);
                Build.Set(state, "state", selector.StateStringList[i]);
                Build.Set(state, "animation", clip);
                states.SetValue(state, i);
            }
            Build.Add<UiSelectorPopulatorAnimation>(go, "selectorData", selector, "animationObject", Build.Add<Animation>(go), "stateList", states);
        }

        /// <summary>The text node's populator on a Unity Text, as a panel scene has: it formats the node's text
        /// each frame (which moves a count) and puts it on the Text.</summary>
        static void TextPopulator(UiDataStorageNodeTextCommon node, Transform parent)
        {
            var go = Build.Obj(node.identifier, parent);
            var populator = node is UiDataStorageNodeText ? typeof(UiTextPopulator) : typeof(UiRawTextPopulator);
            Build.Add(go, populator, "textData", node, "text", Build.Add<UnityEngine.UI.Text>(go));
        }

        /// <summary>A node of the panel (with its own parts).</summary>
        public static T Node<T>(string identifier, List<DataStorageNode> nodes) where T : UiDataStorageNode
        {
            return (T)MakeNode(typeof(T), identifier, nodes, 0);
        }

        /// <summary>A cell whose parts are the panel's prototype nodes named with <paramref name="prefix"/>.</summary>
        public static UiDataStorageNodeCell Cell(string identifier, string prefix, List<DataStorageNode> nodes)
        {
            var cell = (UiDataStorageNodeCell)MakeNode(typeof(UiDataStorageNodeCell), identifier, nodes, MaxDepth);
            cell.components = nodes.FindAll(n => n is UiDataStorageNode u && u != cell && !u.identifier.Contains(".")
                && (u.identifier == prefix || u.identifier.StartsWith(prefix) && char.IsUpper(u.identifier[prefix.Length]))).ConvertAll(n => (UiDataStorageNode)n).ToArray();
            return cell;
        }

        static ScriptableObject MakeNode(Type type, string identifier, List<DataStorageNode> nodes, int depth)
        {
            var node = (UiDataStorageNode)ScriptableObject.CreateInstance(type);
            node.name = identifier;
            node.identifier = identifier;
            nodes.Add(node);
            if (depth < MaxDepth) Fill(node, identifier + ".", nodes, depth + 1);
            return node;
        }

        /// <summary>Gives every public node field (and node fields of [Serializable] groups) of <paramref name="holder"/> a node.</summary>
        static void Fill(object holder, string prefix, List<DataStorageNode> nodes, int depth)
        {
            bool isPanel = holder is UiDataStorageNodePanel || !(holder is UiDataStorageNode);
            foreach (var f in holder.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
            {
                var type = f.FieldType;
                if (f.GetValue(holder) != null && !type.IsClass) continue;
                if (typeof(UiDataStorageNode).IsAssignableFrom(type))
                {
                    if (type.IsAbstract || f.GetValue(holder) != null || f.Name == "order") continue;
                    // A panel's nodes are named by their field; a node's own parts by node and field.
                    f.SetValue(holder, MakeNode(type, prefix + f.Name, nodes, depth));
                }
                else if (isPanel && type.IsClass && !type.IsArray && type != typeof(string) && !typeof(UnityEngine.Object).IsAssignableFrom(type)
                    && type.IsDefined(typeof(SerializableAttribute), false) && depth < MaxDepth)
                {
                    var group = f.GetValue(holder) ?? Activator.CreateInstance(type);
                    f.SetValue(holder, group);
                    Fill(group, prefix + f.Name + ".", nodes, depth + 1);
                }
            }
        }
    }
}
