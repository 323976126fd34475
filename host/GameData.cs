/*
 * Reads CSV data sheets from a Data folder under the application's base directory and turns them
 * into data storage nodes and assets. Sheets looks for concrete node types that derive from a
 * given base type, sit in a given namespace and carry a Sheet attribute, and hands each matching
 * file to Read. Read splits the text into rows with ParseCsv, makes one ScriptableObject node per
 * non-blank row, and fills its public fields from the header's columns, converting each cell with
 * Parse. Asset then groups the nodes by type name into a DataStorageAsset's private fields and
 * runs its deserialization step, and Storage wraps that asset in a prefab-like object.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using DallaVo.DataManagement;
using UnityEngine;

namespace Host
{
    /// <summary>
    /// The data sheets shipped under Data/ (one CSV file per sheet, named as the node type's Sheet
    /// attribute, columns named as its Column attributes), made into data storage nodes and assets as the
    /// sheet import does in the editor.
    /// </summary>
    public static class GameData
    {
        /// <summary>
        /// Sheets always resolves its sheet files under this folder, joined with the subfolder it
        /// is given.
        /// </summary>
        public static string Folder { get { return Path.Combine(AppContext.BaseDirectory, "Data"); } }

        /// <summary>The nodes of every sheet type of namespace <paramref name="ns"/> deriving from <paramref name="baseType"/>
        /// whose file is in the folder.</summary>
        public static List<DataStorageNode> Sheets(Type baseType, string folder, string ns)
        {
            var nodes = new List<DataStorageNode>();
            // Only the assemblies that this assembly references are searched, not this assembly
            // itself.
            foreach (var type in typeof(GameData).Assembly.GetReferencedAssemblies().Select(Assembly.Load).SelectMany(a => a.GetTypes()))
            {
                // The namespace must match exactly, so types in a sub-namespace of ns are skipped.
                if (type.IsAbstract || !baseType.IsAssignableFrom(type) || type.Namespace != ns) continue;
                // Passing false means only a Sheet attribute declared on the type itself counts,
                // not one inherited from a base type.
                var sheet = type.GetCustomAttribute<DataStorageNode.SheetAttribute>(false);
                // For example, folder "items" and a sheet named "Weapons" give
                // Data/items/Weapons.csv; a type without a Sheet attribute or without a file adds
                // nothing.
                string file = sheet == null ? null : Path.Combine(Folder, folder, sheet.Name + ".csv");
                if (file != null && File.Exists(file)) nodes.AddRange(Read(type, file));
            }
            return nodes;
        }

        /// <summary>One node per row of the CSV file.</summary>
        public static List<DataStorageNode> Read(Type type, string file)
        {
            // The first row is taken as the header; every later row is data.
            var rows = ParseCsv(File.ReadAllText(file));
            var header = rows[0];
            var nodes = new List<DataStorageNode>();
            for (int r = 1; r < rows.Count; r++)
            {
                var row = rows[r];
                // Blank rows are skipped, but names keep the file's row index: if data row 3 is
                // blank, the nodes are named [0], [1], [3].
                if (row.Count == 0 || row.TrueForAll(string.IsNullOrEmpty)) continue;
                var node = (DataStorageNode)ScriptableObject.CreateInstance(type);
                node.name = type.Name + "[" + (r - 1) + "]";
                var claimed = new HashSet<int>();
                FieldInfo names = null, values = null;
                // Only public instance fields are matched against columns.
                foreach (var f in type.GetFields(BindingFlags.Instance | BindingFlags.Public))
                {
                    // A Column attribute takes precedence over a SelectColumn attribute on the
                    // same field.
                    string column = f.GetCustomAttribute<DataStorageNode.ColumnAttribute>()?.Column
                        ?? f.GetCustomAttribute<DataStorageNode.SelectColumnAttribute>()?.Column;
                    // If several fields carry these markers, the last one found wins.
                    if (f.IsDefined(typeof(DataStorageNode.ColumnNameAttribute))) names = f;
                    if (f.IsDefined(typeof(DataStorageNode.ColumnValueAttribute))) values = f;
                    // Header names are matched ignoring case, and the first matching column is
                    // used.
                    int i = column == null ? -1 : header.FindIndex(h => string.Equals(h, column, StringComparison.OrdinalIgnoreCase));
                    if (i < 0) continue;
                    claimed.Add(i);
                    // A row shorter than the header leaves its missing cells empty, so those
                    // fields get Parse's value for empty text.
                    f.SetValue(node, Parse(i < row.Count ? row[i] : "", f.FieldType));
                }
                // Both marker fields are needed. Every column that no field claimed is copied in
                // header order: with header id,name,hp,speed and fields claiming id and name,
                // names gets [hp, speed] and values gets that row's two cells.
                if (names != null && values != null)
                {
                    var n = new List<string>();
                    var v = new List<string>();
                    for (int i = 0; i < header.Count; i++)
                        if (!claimed.Contains(i)) { n.Add(header[i]); v.Add(i < row.Count ? row[i] : ""); }
                    names.SetValue(node, n.ToArray());
                    values.SetValue(node, v.ToArray());
                }
                nodes.Add(node);
            }
            return nodes;
        }

        /// <summary>
        /// Cell text is trimmed first. Array fields are split on ';' and each part is parsed and
        /// trimmed again, so " 1; 2 " becomes [1, 2] and an empty cell becomes an empty array.
        /// </summary>
        static object Parse(string text, Type type)
        {
            text = text.Trim();
            if (type.IsArray)
            {
                var parts = text.Length == 0 ? new string[0] : text.Split(';');
                var a = Array.CreateInstance(type.GetElementType(), parts.Length);
                for (int i = 0; i < parts.Length; i++) a.SetValue(Parse(parts[i], type.GetElementType()), i);
                return a;
            }
            if (type == typeof(string)) return text;
            // An empty cell gives the type's default for value types (0, false) and null for
            // reference types.
            if (text.Length == 0) return type.IsValueType ? Activator.CreateInstance(type) : null;
            // Enum names are matched ignoring case.
            if (type.IsEnum) return Enum.Parse(type, text, true);
            // Only "1" or "true" in any case give true; any other text, such as "yes", gives
            // false.
            if (type == typeof(bool)) return text == "1" || text.Equals("true", StringComparison.OrdinalIgnoreCase);
            // The invariant culture makes "1.5" parse with a dot on every locale.
            return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// A character-by-character state machine: quotes switch quoted mode on and off, and commas
        /// and line breaks inside quotes are kept as part of the cell.
        /// </summary>
        static List<List<string>> ParseCsv(string text)
        {
            var rows = new List<List<string>>();
            var row = new List<string>();
            var cell = new StringBuilder();
            bool quoted = false;
            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];
                if (quoted)
                {
                    // Inside quotes, a doubled quote stands for one literal quote character.
                    if (c == '"' && i + 1 < text.Length && text[i + 1] == '"') { cell.Append('"'); i++; }
                    else if (c == '"') quoted = false;
                    else cell.Append(c);
                }
                else if (c == '"') quoted = true;
                else if (c == ',') { row.Add(cell.ToString()); cell.Clear(); }
                else if (c == '\n' || c == '\r')
                {
                    // CRLF ends a row once; a lone CR or LF each end a row. An empty line yields a
                    // row with one empty cell, which Read then skips.
                    if (c == '\r' && i + 1 < text.Length && text[i + 1] == '\n') i++;
                    row.Add(cell.ToString()); cell.Clear();
                    rows.Add(row); row = new List<string>();
                }
                else cell.Append(c);
            }
            // This keeps a last row that has no trailing line break; a trailing break leaves the
            // cell and the row empty, so no extra row is added.
            if (cell.Length > 0 || row.Count > 0) { row.Add(cell.ToString()); rows.Add(row); }
            return rows;
        }

        /// <summary>A data asset holding the nodes, as the editor saves it (by node type name) and a load restores it.</summary>
        public static TAsset Asset<TAsset>(IEnumerable<DataStorageNode> nodes) where TAsset : DataStorageAsset
        {
            return (TAsset)Asset(typeof(TAsset), nodes);
        }

        public static DataStorageAsset Asset(Type assetType, IEnumerable<DataStorageNode> nodes)
        {
            var asset = (DataStorageAsset)ScriptableObject.CreateInstance(assetType);
            asset.name = assetType.Name;
            var byType = new Dictionary<string, List<DataStorageNode>>();
            foreach (var node in nodes)
            {
                // Nodes are keyed by the type's short name, and each node is pointed back at the
                // asset that holds it.
                if (!byType.TryGetValue(node.GetType().Name, out var list)) byType[node.GetType().Name] = list = new List<DataStorageNode>();
                list.Add(node);
                node.asset = asset;
            }
            // Entry is a non-public nested type of DataStorageAsset, built through a constructor
            // taking the type name and the node array.
            var entryType = typeof(DataStorageAsset).GetNestedType("Entry", BindingFlags.NonPublic);
            var entries = Array.CreateInstance(entryType, byType.Count);
            int i = 0;
            foreach (var pair in byType)
                entries.SetValue(Activator.CreateInstance(entryType, pair.Key, pair.Value.ToArray()), i++);
            Build.Set(asset, "mapEntryList", entries);
            Build.Set(asset, "dataStorageTypeList", new List<string>(byType.Keys).ToArray());
            // This is called directly because an asset created in code is never deserialized, so
            // the asset rebuilds its lookup from the fields set above.
            asset.OnAfterDeserialize();
            return asset;
        }

        /// <summary>A prefab-like object carrying a data storage component (of <paramref name="storageType"/>) with its asset.</summary>
        public static DataStorage Storage(Type storageType, string name, DataStorageAsset asset)
        {
            // Build.Prefab keeps the object out of every scene, and Build.Add sets the component's
            // serialized "asset" field.
            var go = Build.Prefab(name, g => Build.Add(g, storageType, "asset", asset));
            return (DataStorage)go.GetComponent(storageType);
        }
    }
}
