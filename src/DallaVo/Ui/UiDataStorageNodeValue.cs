using DallaVo.Localisation;
using UnityEngine;

namespace DallaVo.Ui
{
	/// <summary>
	/// A node holding one shared value, which value fields of other nodes can fall back on; game code
	/// can override it for a while and cancel the override again.
	/// </summary>
	public abstract class UiDataStorageNodeValue<T> : UiDataStorageNode
	{
		[SerializeField] private bool assigned;
		[SerializeField] private T value;

		private bool overridden;
		private T overrideValue;

		public bool Assigned { get { return overridden || assigned; } }

		public T AssignedValue { get { return overridden ? overrideValue : value; } }

		public void Override(T newValue)
		{
			overrideValue = newValue;
			overridden = true;
		}

		public void CancelOverride()
		{
			overrideValue = default(T);
			overridden = false;
		}
	}

	public abstract class UiDataStorageNodeEnumerationValue<T> : UiDataStorageNodeValue<T>
	{
	}

	public class UiDataStorageNodeFloatValue : UiDataStorageNodeValue<float>
	{
	}

	public class UiDataStorageNodeSpriteValue : UiDataStorageNodeValue<Sprite>
	{
	}

	/// <summary>
	/// A shared string that text nodes can substitute for "{identifier}".
	/// </summary>
	public class UiDataStorageNodeStringValue : UiDataStorageNodeValue<string>, IUiDataStorageTextSubstitution
	{
		public string AssignedText { get { return AssignedValue; } }

		public string SubstitutionIdentifier { get { return identifier; } }

		public string Format(string originalText)
		{
			return originalText;
		}

		public void Initialise(ILocalisationConverter localisationConverter)
		{
		}
	}

	/// <summary>
	/// A shared localisation key whose text is given in the active language.
	/// </summary>
	public class UiDataStorageNodeLocalisationValue : UiDataStorageNodeValue<string>, IUiDataStorageTextSubstitution
	{
		private ILocalisationConverter converter;

		public string AssignedText
		{
			get { return converter == null || string.IsNullOrEmpty(AssignedValue) ? AssignedValue : converter.ConvertLocalisationText(AssignedValue); }
		}

		public string SubstitutionIdentifier { get { return identifier; } }

		public string Format(string originalText)
		{
			return originalText;
		}

		public void Initialise(ILocalisationConverter localisationConverter)
		{
			converter = localisationConverter;
		}
	}
}
