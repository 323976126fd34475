/*
 * A Unity property attribute built from an enum type: it keeps the names in the order
 * Enum.GetNames returns them and maps each name, lowercased if requested, to that position so a
 * string can be turned back into an index.
 */
namespace DallaVo
{
    using System;
    using System.Collections.Generic;
    using UnityEngine;

    public class EnumerationStringAttribute : PropertyAttribute
    {
        #region Variables
        public readonly string[] Names;

        private readonly Dictionary<string, int> IndexMap;
        private readonly bool CaseInsensitive;
        #endregion Variables

        #region Logic
        public bool TryGetIndex(string name, out int index)
        {
            // Lowercasing here matches how the constructor stored keys; a null name throws in
            // either mode.
            return IndexMap.TryGetValue(CaseInsensitive ? name.ToLower() : name, out index);
        }
        #endregion Logic

        public EnumerationStringAttribute(Type type, bool caseInsensitive = false)
        {
            Names = Enum.GetNames(type);
            IndexMap = new Dictionary<string, int>();
            CaseInsensitive = caseInsensitive;

            for (var i = 0; i < Names.Length; i++)
            {
                var name = Names[i];
                // Add throws if two names collapse to one key, e.g. Red and RED when
                // case-insensitive.
                IndexMap.Add(CaseInsensitive ? name.ToLower() : name, i);
            }
        }
    }
}
