/*
 * Turns the live UI into text and drives presses by name. Panels finds every UiDataStorage
 * component, inactive ones included, through its type name and yields its node list. Show
 * describes each panel's nodes except list prototypes, then lists the Unity UI texts and buttons
 * under active canvases, and finally appends the start's own section. Press resolves a name as
 * Show prints it to a button node, refuses it if Unreachable or ButtonEnabled objects, and invokes
 * the node's press methods in order; Click finds a Unity Button by its hierarchy path. Members are
 * read through Get so the same code works on any node type.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// What the player sees and presses: the UI panels' nodes (walked by reflection, so every panel
    /// prints the same way), the game's own Unity UI texts and buttons, and the start's scene state.
    /// </summary>
    public static class HostScreen
    {
        /// <summary>
        /// Only public instance members are read, so private fields of nodes never appear in the
        /// output.
        /// </summary>
        const BindingFlags Public = BindingFlags.Instance | BindingFlags.Public;

        /// <summary>
        /// Returns null when the type is absent from Assembly-CSharp; Panels then yields nothing.
        /// </summary>
        static Type GameType(string fullName) { return Type.GetType(fullName + ", Assembly-CSharp"); }

        /// <summary>
        /// Looks for a property first, then a field. A null target or a missing member gives null,
        /// so chained calls stay null instead of throwing; a getter that throws surfaces as a
        /// TargetInvocationException, which callers catch.
        /// </summary>
        static object Get(object o, string member)
        {
            if (o == null) return null;
            var p = o.GetType().GetProperty(member, Public);
            if (p != null) return p.GetValue(o);
            var f = o.GetType().GetField(member, Public);
            return f != null ? f.GetValue(o) : null;
        }

        /// <summary>
        /// Floats print with at most three decimals (1.23456 gives "1.235", 2.0 gives "2"). Strings
        /// are quoted with newlines escaped, and destroyed Unity objects compare equal to null, so
        /// they print "null".
        /// </summary>
        static string Format(object v)
        {
            if (v == null) return "null";
            if (v is float || v is double) return Convert.ToDouble(v).ToString("0.###", CultureInfo.InvariantCulture);
            if (v is string s) return "\"" + s.Replace("\n", "\\n") + "\"";
            if (v is UnityEngine.Object uo) return uo == null ? "null" : uo.name;
            return Convert.ToString(v, CultureInfo.InvariantCulture);
        }

        /// <summary>The name a node is pressed by: its identifier, with the cell it was cloned for.</summary>
        static string NodeName(object node)
        {
            // For example, identifier productButton with custom identifier "Basic 1" gives
            // productButton[Basic 1]; a node without an identifier is named by its type.
            string id = (string)Get(node, "identifier"), custom = (string)Get(node, "customIdentifier");
            if (string.IsNullOrEmpty(id)) id = node.GetType().Name;
            return string.IsNullOrEmpty(custom) ? id : id + "[" + custom + "]";
        }

        /// <summary>Every loaded panel (a UiDataStorage in a scene) with its nodes.</summary>
        static IEnumerable<KeyValuePair<Component, IList>> Panels()
        {
            var storage = GameType("DallaVo.Ui.UiDataStorage");
            if (storage == null) yield break;
            // Passing true includes inactive objects, so hidden panels are still listed and marked
            // as hidden.
            foreach (Component c in UnityEngine.Object.FindObjectsOfType(storage, true))
            {
                IList nodes = null;
                // A panel whose getter throws is skipped rather than stopping the walk.
                try { nodes = Get(Get(c, "UiAsset"), "UiDataStorage") as IList; }
                catch (TargetInvocationException) { }
                if (nodes != null) yield return new KeyValuePair<Component, IList>(c, nodes);
            }
        }

        /// <summary>
        /// A node counts as a button when it has a public OnPressed method and a public
        /// pressEnabled field.
        /// </summary>
        static bool IsButton(object node) { return node.GetType().GetMethod("OnPressed", Public) != null && node.GetType().GetField("pressEnabled", Public) != null; }

        static bool ButtonEnabled(object node)
        {
            var value = Get(node, "pressEnabled");
            // A missing or unassigned pressEnabled counts as enabled; only an assigned false
            // disables the button.
            return value == null || !(bool)Get(value, "Assigned") || (bool)Get(value, "Value");
        }

        /// <summary>What a node shows: its text (as its populator put it on screen, when it has one), its state,
        /// its assigned values; null when it shows nothing.</summary>
        static string Describe(object node, string shown)
        {
            var parts = new List<string>();
            try
            {
                // Text on screen, taken from its populator, is preferred over the node's assigned
                // text.
                if (node.GetType().GetProperty("AssignedText", Public) != null && (bool)Get(node, "Assigned"))
                    parts.Add("text=" + Format(shown ?? Get(node, "AssignedText")));
                if (node.GetType().GetProperty("TargetValue", Public) != null)
                    parts.Add("counting to " + Format(Get(node, "TargetValue")));
                if (node.GetType().GetProperty("CurrentStateString", Public) != null)
                    parts.Add("state=" + Get(node, "CurrentStateString"));
            }
            catch (TargetInvocationException) { }
            // Each assigned IDataValue field is added as name=value.
            foreach (var f in node.GetType().GetFields(Public))
            {
                var value = f.GetValue(node);
                if (value == null || value.GetType().GetInterface("IDataValue") == null || !(bool)Get(value, "Assigned")) continue;
                // pressEnabled shows up as the button tag instead, and the text field is dropped
                // once other parts exist, so assigned text is not printed twice.
                if (f.Name == "pressEnabled" || f.Name == "text" && parts.Count > 0) continue;
                object v = Get(value, "Value");
                // Object references, colours and enums are left out, except an enum field named
                // animation.
                if (v is UnityEngine.Object || v is Color || v is Enum && f.Name != "animation") continue;
                parts.Add(f.Name + "=" + Format(v));
            }
            if (IsButton(node)) parts.Insert(0, ButtonEnabled(node) ? "[button]" : "[button, disabled]");
            return parts.Count > 0 ? string.Join(" ", parts) : null;
        }

        static string PathOf(Transform t)
        {
            // Builds the hierarchy path recursively, for example Game/GameCanvas/Tap.
            return t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name;
        }

        /// <summary>The screen as text.</summary>
        public static string Show(IStart start)
        {
            var sb = new StringBuilder();
            sb.AppendLine("== screen at " + Time.time.ToString("0.00", CultureInfo.InvariantCulture) + " s (frame " + Time.frameCount + ")");
            foreach (var panel in Panels())
            {
                var go = panel.Key.gameObject;
                sb.AppendLine("-- panel " + go.scene.name + (go.activeInHierarchy ? "" : " (hidden)"));
                // A list's element and its parts are the prototypes cells are cloned from: not on the screen.
                var shown = new Dictionary<object, string>();
                // Maps each node to the text its populator's Text component shows, including
                // populators on inactive children.
                foreach (var populator in go.GetComponentsInChildren<DallaVo.Ui.UiPopulator>(true))
                    if (populator.GetComponent<Text>() is Text t) shown[populator.Node] = t.text;
                var prototypes = new HashSet<object>();
                // A list's element and that element's components are collected here so that the
                // loop below skips them.
                foreach (var node in panel.Value)
                    if (Get(node, "element") is object element)
                    {
                        prototypes.Add(element);
                        if (Get(element, "components") is IEnumerable parts) foreach (var part in parts) prototypes.Add(part);
                    }
                foreach (var node in panel.Value)
                {
                    if (prototypes.Contains(node)) continue;
                    string text = Describe(node, shown.TryGetValue(node, out string s) ? s : null);
                    if (text != null) sb.AppendLine("   " + NodeName(node) + ": " + text);
                }
            }
            // FindObjectsOfType returns only active canvases. Texts driven by a UiPopulator are
            // skipped because the panel section above already prints them.
            var lines = new List<string>();
            foreach (var canvas in UnityEngine.Object.FindObjectsOfType<Canvas>())
            {
                foreach (var t in canvas.GetComponentsInChildren<Text>())
                    if (t.GetComponent<DallaVo.Ui.UiPopulator>() == null) lines.Add("   " + PathOf(t.transform) + ": " + Format(t.text));
                foreach (var t in canvas.GetComponentsInChildren<TMP_Text>())
                    lines.Add("   " + PathOf(t.transform) + ": " + Format(t.text));
                foreach (var b in canvas.GetComponentsInChildren<Button>())
                    lines.Add("   " + PathOf(b.transform) + ": [button" + (b.IsInteractable() ? "]" : ", disabled]"));
            }
            if (lines.Count > 0)
            {
                sb.AppendLine("-- game UI");
                // A nested canvas lists its children under both canvases; the sorted set removes
                // those duplicate lines and orders the rest ordinally.
                foreach (var l in new SortedSet<string>(lines, StringComparer.Ordinal)) sb.AppendLine(l);
            }
            start.Show(sb);
            return sb.ToString();
        }

        /// <summary>Presses a UI button node by its name (as show prints it, optionally "panel/name").</summary>
        public static void Press(string name)
        {
            // Only a slash after the first character splits off a panel scene name, as in
            // uiscene_store/productButton[Basic 1].
            string panelName = null;
            int slash = name.IndexOf('/');
            if (slash > 0) { panelName = name.Substring(0, slash); name = name.Substring(slash + 1); }
            var found = new List<KeyValuePair<object, string>>();
            foreach (var panel in Panels())
            {
                if (panelName != null && panel.Key.gameObject.scene.name != panelName) continue;
                foreach (var node in panel.Value)
                    if (IsButton(node) && (NodeName(node) == name || (string)Get(node, "identifier") == name))
                        found.Add(new KeyValuePair<object, string>(node, Unreachable(panel.Key, panel.Value, (DallaVo.Ui.UiDataStorageNode)node)));
            }
            // Candidates match by full name or by bare identifier, and full-name matches take
            // over: "productButton" presses a cloned cell only if no node is named exactly that.
            var exact = found.FindAll(n => NodeName(n.Key) == name);
            if (exact.Count > 0) found = exact;
            if (found.Count == 0) { Console.WriteLine("no button '" + name + "' on the screen"); return; }
            if (found.Count > 1) Console.WriteLine("'" + name + "' names " + found.Count + " buttons; pressing the first");
            var button = found[0].Key;
            // A reason from Unreachable is reported first and stops the press before the enabled
            // check.
            if (found[0].Value != null) { Console.WriteLine("button '" + name + "' " + found[0].Value); return; }
            if (!ButtonEnabled(button)) { Console.WriteLine("button '" + name + "' is disabled"); return; }
            var data = new PointerEventData(EventSystem.current) { button = PointerEventData.InputButton.Left };
            // The three methods are called in the order of a real tap: down, pressed, then up.
            foreach (var step in new[] { "OnPressedDown", "OnPressed", "OnPressedUp" })
                button.GetType().GetMethod(step, Public).Invoke(button, new object[] { data });
        }

        /// <summary>Why the player cannot reach a button node, or null. A panel scene holds its parts under what
        /// shows them, named after it: rootCanvas and rootCanvasGroup hold the whole panel, collectCanvas the
        /// collect* nodes, and the toggle extraLifeSelector shows extraLifeButton.</summary>
        static string Unreachable(Component panel, IList nodes, DallaVo.Ui.UiDataStorageNode button)
        {
            // Checks, in order, the panel object's own activity, then the nodes that hide parts of
            // the panel; the first reason found is returned.
            if (!panel.gameObject.activeInHierarchy) return "is in a hidden panel";
            string id = button.identifier;
            foreach (var node in nodes)
            {
                // For example, an assigned and disabled collectCanvas hides collectButton, and a
                // disabled rootCanvas hides every button.
                if (node is DallaVo.Ui.UiDataStorageNodeCanvas canvas && canvas.disabled.Assigned && canvas.disabled.Value && Holds(canvas.identifier, "Canvas", id))
                    return "is in a hidden panel";
                // A non-interactable group blocks a button if the group's name ends in CanvasGroup
                // or Canvas and the rest of the name is root or a prefix of the button's
                // identifier.
                if (node is DallaVo.Ui.UiDataStorageNodeCanvasGroup group && group.interactable.Assigned && !group.interactable.Value
                    && (Holds(group.identifier, "CanvasGroup", id) || Holds(group.identifier, "Canvas", id)))
                    return "is in a canvas group that is not interactable";
                // The value 6 is the length of "Button": for identifier fooButton, a toggle named
                // fooSelector or fooButtonSelector that is off hides it.
                if (node is DallaVo.Ui.UiDataStorageNodeSelectorToggle toggle && !toggle.CurrentBooleanState
                    && (toggle.identifier == id + "Selector" || id.EndsWith("Button") && toggle.identifier == id.Substring(0, id.Length - 6) + "Selector"))
                    return "is hidden";
            }
            // Null means no node blocks the button.
            return null;
        }

        static bool Holds(string container, string suffix, string id)
        {
            // With container "collectCanvas" and suffix "Canvas", the prefix is "collect", so
            // identifier collectButton is held; the prefix "root" holds every identifier.
            if (!container.EndsWith(suffix)) return false;
            string prefix = container.Substring(0, container.Length - suffix.Length);
            return prefix == "root" || id.StartsWith(prefix);
        }

        /// <summary>Taps a Unity Button by the path of its object (the whole path, or its end).</summary>
        public static void Click(string path)
        {
            // Only active buttons are found. A path matches whole or by its end after a slash, so
            // "Tap" matches Game/GameCanvas/Tap.
            foreach (var button in UnityEngine.Object.FindObjectsOfType<Button>())
            {
                string p = PathOf(button.transform);
                if (p != path && !p.EndsWith("/" + path)) continue;
                // The first match found decides the result; no other matching button is tried.
                if (!button.IsInteractable()) { Console.WriteLine("button '" + p + "' is disabled"); return; }
                // OnPointerClick invokes the button's onClick listeners, as a left-button tap
                // would.
                button.OnPointerClick(new PointerEventData(EventSystem.current) { button = PointerEventData.InputButton.Left });
                return;
            }
            Console.WriteLine("no active button '" + path + "'");
        }
    }
}
