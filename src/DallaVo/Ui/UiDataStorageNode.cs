/*
 * Nodes hold their settings in DataValue fields that either carry their own value or fall back on
 * a shared value node, and every assignment raises a changed event. UiDataStorageAsset drives each
 * node's life cycle. Initialise sets asset on every node before calling OnInitialise. AddNode
 * clones a template, files the clone under its type name, then calls OnAddNode with a
 * ReferenceMap, so references between nodes can be moved onto the clones, and calls OnInitialise
 * only when a manager is bound. RemoveNode calls OnRemoveNode, then OnShutdown, before destroying
 * the node.
 */
using System;
using System.Collections.Generic;
using DallaVo.DataManagement;
using DallaVo.Localisation;
using TMPro;
using UnityEngine;

namespace DallaVo.Ui
{
	/// <summary>
	/// A node of a panel's data: game code writes its values and the populators in the panel's scene
	/// push them into the Unity components.
	/// </summary>
	public abstract class UiDataStorageNode : DataStorageNode
	{
		#region Subtypes

		/// <summary>
		/// Maps the nodes of a template onto their clones, so references between nodes can be moved
		/// onto the clones.
		/// </summary>
		public class ReferenceMap
		{
			/// <summary>
			/// Keyed by the template node; mapping the same source again overwrites the earlier
			/// clone.
			/// </summary>
			private readonly Dictionary<UiDataStorageNode, UiDataStorageNode> map = new Dictionary<UiDataStorageNode, UiDataStorageNode>();

			/// <summary>
			/// Returns a copy, so callers may keep adding mappings while iterating.
			/// </summary>
			public IEnumerable<UiDataStorageNode> RemappedNodes { get { return new List<UiDataStorageNode>(map.Values); } }

			public void AddMapping(UiDataStorageNode source, UiDataStorageNode destination)
			{
				map[source] = destination;
			}

			/// <summary>
			/// Gives back the node unchanged when it is null or has no mapping.
			/// </summary>
			public TNode Remap<TNode>(TNode node) where TNode : UiDataStorageNode
			{
				TryRemap(ref node);
				return node;
			}

			public bool TryRemap<TNode>(ref TNode node) where TNode : UiDataStorageNode
			{
				UiDataStorageNode destination;
				// A null node, or one without a mapping, leaves the reference untouched and
				// returns false.
				if (node != null && map.TryGetValue(node, out destination))
				{
					// If the mapped clone is not a TNode, this cast throws.
					node = (TNode)destination;
					return true;
				}

				return false;
			}
		}

		public interface IDataValue
		{
			bool Assigned { get; }

			void RemapReference(ReferenceMap referenceMap);
		}

		public interface IShaderName
		{
			string ShaderName { get; }
		}

		/// <summary>
		/// A value that is either assigned or falls back on its shared value node (if any); every
		/// assignment or unset is announced through changed.
		/// </summary>
		[Serializable]
		public abstract class DataValue<T> : IDataValue
		{
			/// <summary>
			/// Separates an explicit value, even the default one, from no value at all, so that
			/// falling back is possible.
			/// </summary>
			[SerializeField] private bool assigned;
			[SerializeField] private T value;

			/// <summary>
			/// Handlers are not serialised, so they must be added again after loading.
			/// </summary>
			[field: NonSerialized]
			public event Action changed;

			/// <summary>
			/// Null here, so the base class never falls back; subclasses that return a value node
			/// enable fallback.
			/// </summary>
			protected virtual UiDataStorageNodeValue<T> Reference { get { return null; } }

			public bool Assigned { get { return assigned || (Reference != null && Reference.Assigned); } }

			public virtual T Value
			{
				// Own value when assigned; otherwise the reference's assigned value; otherwise the
				// stored value, which is the default after Unset. For example, an unset FloatValue
				// whose reference holds 0.5 reads 0.5; setting it to 2 reads 2; Unset makes it
				// read 0.5 again.
				get { return assigned || Reference == null || !Reference.Assigned ? value : Reference.AssignedValue; }
				set
				{
					this.value = value;
					assigned = true;
					// Fires on every assignment, even when the value is unchanged.
					changed?.Invoke();
				}
			}

			public void Unset()
			{
				assigned = false;
				// Clearing the stored value makes the no-reference case read the default.
				value = default(T);
				changed?.Invoke();
			}

			public virtual void RemapReference(ReferenceMap referenceMap)
			{
			}
		}

		[Serializable] public class BooleanValue : DataValue<bool> { }
		[Serializable] public class FloatValue : DataValue<float> { }
		[Serializable] public class IntegerValue : DataValue<int> { }
		[Serializable] public class StringValue : DataValue<string> { }
		[Serializable] public class ColourValue : DataValue<Color> { }
		[Serializable] public class MaterialValue : DataValue<Material> { }
		[Serializable] public class Vector3Value : DataValue<Vector3> { }
		[Serializable] public class TextureValue : DataValue<Texture> { }
		[Serializable] public class RectangleValue : DataValue<Rect> { }
		[Serializable] public class PrefabValue : DataValue<GameObject> { }
		[Serializable] public class SpriteValue : DataValue<Sprite> { }
		[Serializable] public class SpriteArrayValue : DataValue<Sprite[]> { }
		[Serializable] public class FontValue : DataValue<Font> { }
		[Serializable] public class TextMeshProFontValue : DataValue<TMP_FontAsset> { }
		[Serializable] public class EnumerationValue<TEnumeration> : DataValue<TEnumeration> { }
		[Serializable] public class FontStyleValue : EnumerationValue<FontStyle> { }
		[Serializable] public class TextMeshProFontStyleValue : EnumerationValue<FontStyles> { }
		[Serializable] public class TextAnchorValue : EnumerationValue<TextAnchor> { }

		/// <summary>
		/// Holds a localisation key; reads back the text the converter gives for it.
		/// </summary>
		[Serializable]
		public class LocalisationValue : DataValue<string>
		{
			[NonSerialized] private ILocalisationConverter converter;

			public override string Value
			{
				get
				{
					string key = base.Value;
					// Null or empty keys, or a missing converter, return the raw key; the setter
					// is inherited, so assignments store keys, not text.
					return converter == null || string.IsNullOrEmpty(key) ? key : converter.ConvertLocalisationText(key);
				}
			}

			public void Initialise(ILocalisationConverter localisationConverter)
			{
				converter = localisationConverter;
			}
		}

		[Serializable]
		public class ColourShaderValue : ColourValue, IShaderName
		{
			public string shaderName;
			public string ShaderName { get { return shaderName; } }
		}

		[Serializable]
		public class FloatShaderValue : FloatValue, IShaderName
		{
			public string shaderName;
			public string ShaderName { get { return shaderName; } }
		}
		#endregion

		#region Variables
		public string identifier;
		public string customIdentifier;

		/// <summary>
		/// The runtime type name, which also keys the asset's nodeMap in AddNode and RemoveNode.
		/// </summary>
		public override string StorageIdentifier { get { return GetType().Name; } }
		public UiDataStorageAsset DataStorageAsset { get { return (UiDataStorageAsset)asset; } }
		/// <summary>
		/// Null outside the asset's Initialise and Shutdown, so LocalisationConverter throws when
		/// read then.
		/// </summary>
		public UiManager Manager { get { return DataStorageAsset.Manager; } }
		public ILocalisationConverter LocalisationConverter { get { return Manager.LocalisationConverter; } }
		#endregion

		#region Methods
		public override string GetDisplayName(int index, DataStorageNode[] nodeList)
		{
			// An unnamed node of type X at index 2 shows as "X[2]".
			return string.IsNullOrEmpty(identifier) ? GetType().Name + "[" + index + "]" : identifier;
		}

		public bool Matches(UiDataStorageNode node)
		{
			// Compares identifiers only, not types, so two nodes without an identifier match.
			return node.identifier == identifier;
		}

		/// <summary>
		/// Called after every node of the asset has its asset set, so other nodes can be reached
		/// here.
		/// </summary>
		public virtual void OnInitialise()
		{
		}

		public virtual void OnShutdown()
		{
		}

		public virtual void RemapReferences(ReferenceMap referenceMap)
		{
		}

		/// <summary>
		/// Called once the clone is filed in the asset and before OnInitialise.
		/// </summary>
		public virtual void OnAddNode(ref ReferenceMap referenceMap)
		{
		}

		/// <summary>
		/// Called after the node has left the asset's map and before OnShutdown and destruction.
		/// </summary>
		public virtual void OnRemoveNode()
		{
		}
		#endregion
	}
}
