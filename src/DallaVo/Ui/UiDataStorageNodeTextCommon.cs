/*
 * Shared base for text nodes, holding styling values, a prefix and suffix, and a list of
 * substitution nodes. Format turns raw text into display text: each {identifier} token is replaced
 * with the matching substitution's own formatted text, and then the prefix and suffix are added.
 * When bypassFormatting is set, the text is returned untouched. Because every such node is itself
 * a substitution under its identifier, formatting can nest through chains of nodes. After
 * deserialization, entries from three older typed substitution lists are merged into
 * substitutionList.
 */
using DallaVo.Localisation;
using DallaVo.Ui;
using System.Collections.Generic;
using UnityEngine;

namespace DallaVo.Ui
{
    public abstract class UiDataStorageNodeTextCommon : UiDataStorageNode, IUiDataStorageTextSubstitution, ISerializationCallbackReceiver
    {
        public StringValue prefix;
        public StringValue suffix;

        public ColourValue colour;
        public FontValue font;
        public TextMeshProFontValue proFont;

        public FontStyleValue fontStyle;
        public TextMeshProFontStyleValue proFontStyle;

        public FloatValue fontSize;
        public FloatValue fontScale;

        /// <summary>
        /// Entries are expected to implement IUiDataStorageTextSubstitution; FindSubstitution casts
        /// each one and throws InvalidCastException when an entry does not.
        /// </summary>
        [UiDataStorageNodeFilter(
            typeof(IUiDataStorageTextSubstitution)
        )]
        public UiDataStorageNode[] substitutionList;

        [SerializeField]
        [HideInInspector]
        private UiDataStorageNodeTextCommon[] substitutionTextList;

        [SerializeField]
        [HideInInspector]
        private UiDataStorageNodeStringValue[] substitutionStringList;

        [SerializeField]
        [HideInInspector]
        private UiDataStorageNodeLocalisationValue[] substitutionLocalisationList;

        public bool bypassFormatting;

        public abstract bool Assigned { get; }

        public abstract string AssignedText { get; }

        public void OnAfterDeserialize()
        {
            // The older lists are appended after any current entries and then emptied, so a second
            // call finds nothing to merge and adds no duplicates.
            if ((substitutionTextList != null && substitutionTextList.Length > 0) ||
                (substitutionStringList != null && substitutionStringList.Length > 0) ||
                (substitutionLocalisationList != null && substitutionLocalisationList.Length > 0))
            {
                var combineList = new List<UiDataStorageNode>();

                if (substitutionList != null)
                {
                    combineList.AddRange(substitutionList);
                }

                combineList.AddRange(substitutionTextList);
				combineList.AddRange(substitutionStringList);
				combineList.AddRange(substitutionLocalisationList);

                substitutionList = combineList.ToArray();

                substitutionTextList = new UiDataStorageNodeTextCommon[0];
                substitutionStringList = new UiDataStorageNodeStringValue[0];
                substitutionLocalisationList = new UiDataStorageNodeLocalisationValue[0];
            }
        }

        public void OnBeforeSerialize()
        {
        }

        public string SubstitutionIdentifier
        {
            get
            {
                return identifier;
            }
        }

        public void Initialise(ILocalisationConverter localisationConverter)
        {
        }

        private void RemapSubstitutions(ReferenceMap referenceMap, UiDataStorageNode[] nodeList)
        {
            for (int i = 0, length = nodeList.Length; i != length; i++)
            {
                var node = nodeList[i];

                // Null slots are left as they are rather than passed to the map.
                if (node != null)
                {
                    nodeList[i] = referenceMap.Remap<UiDataStorageNode>(node);
                }
            }
        }

        public override void RemapReferences(ReferenceMap referenceMap)
        {
            base.RemapReferences(referenceMap);

            RemapSubstitutions(referenceMap, substitutionList);
        }

        protected IUiDataStorageTextSubstitution FindSubstitution(string identifier)
        {
            foreach (IUiDataStorageTextSubstitution substitution in substitutionList)
            {
                // The first match in list order wins, so when identifiers are duplicated the later
                // entries are never used.
                if (substitution != null && substitution.SubstitutionIdentifier == identifier)
                {
                    return substitution;
                }
            }

            return null;
        }

        protected string ProcessSubstitutions(string original)
        {
            if (substitutionTextList == null)
            {
                return original;
            }

            if (string.IsNullOrEmpty(original))
            {
                return original;
            }

            int textPosition = 0;

            // Text with no '{' is returned as the same string, without building a new one.
            int tokenStart = original.IndexOf('{', textPosition);

            if (tokenStart < 0)
            {
                return original;
            }

            var sb = new System.Text.StringBuilder();

            int originalLength = original.Length;

            // Each pass copies the literal text before the token, then either the substitution's
            // formatted text or the token itself, and moves textPosition past the closing brace.
            // For "Hi {name}!" with a "name" substitution assigned "Bo", this gives "Hi ", then
            // Format("Bo"), then "!" from the tail copy.
            do
            {
                int nameStart = tokenStart + 1;
                int tokenEnd = original.IndexOf('}', nameStart);

                // A '{' with no later '}' ends the scan, and the tail step copies everything from
                // textPosition on, including that brace.
                if (tokenEnd < 0)
                {
                    break;
                }

                int nameLength = tokenEnd - nameStart;

                // The name is everything between the braces, so "{a{b}" looks up "a{b".
                string refTextNode = original.Substring(nameStart, nameLength);

                IUiDataStorageTextSubstitution substitution = FindSubstitution(refTextNode);

                if (tokenStart > textPosition)
                {
                    int before = tokenStart - textPosition;
                    string n = original.Substring(textPosition, before);
                    sb.Append(n);
                }

                if (substitution != null && substitution.Assigned)
                {
                    string p = substitution.Format(substitution.AssignedText);
                    sb.Append(p);
                }
                else
                {
                    // Unknown or unassigned tokens are kept with their braces, so "{price}" stays
                    // "{price}".
                    string q = original.Substring(tokenStart, nameLength + 2);
                    sb.Append(q);
                }

                textPosition = tokenEnd + 1;

                tokenStart = original.IndexOf('{', textPosition);
            }
            while (tokenStart >= 0);

            // Copies any text after the last closing brace.
            if (textPosition < originalLength)
            {
                string n = original.Substring(textPosition);
                sb.Append(n);
            }

            return sb.ToString();
        }

        public string Format(string originalText)
        {
            if (bypassFormatting)
            {
                return originalText;
            }

            return FormatText(originalText);
        }

        protected virtual string FormatText(string originalText)
        {
            var output = ProcessSubstitutions(originalText);

            // The prefix and suffix are added after substitutions, so braces inside them are never
            // expanded; with prefix "$" and suffix " each", "5" becomes "$5 each".
            if (prefix.Assigned || suffix.Assigned)
            {
                if (prefix.Assigned)
                {
                    output = prefix.Value + output;
                }

                if (suffix.Assigned)
                {
                    output = output + suffix.Value;
                }
            }

            return output;
        }
    }
}
