/*
 * Connects node values to Unity components. A subclass wraps each node field in an ElementValue,
 * whose Value is the node's value when assigned and a component default otherwise, and applies
 * these values in Refresh. LateUpdate calls Setup each frame until it succeeds. After that it
 * refreshes every frame, or, when useObservers is true, only on frames after an observed
 * ElementValue has reported a change. OnDestroy removes the observers and calls Shutdown, but only
 * for a populator whose Setup succeeded.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

namespace DallaVo.Ui
{
	/// <summary>
	/// A scene component that pushes the values of one data node into Unity components. Once Setup
	/// succeeds (tried each frame until then) it refreshes every LateUpdate, or, with useObservers,
	/// only after an observed value has changed.
	/// </summary>
	public abstract class UiPopulator : ExtendedSerialisationBehaviour
	{
		#region Element values

		/// <summary>
		/// A component value read from a node value: the node's value when assigned, else the
		/// component's own default.
		/// </summary>
		public abstract class ElementValue
		{
			internal event Action observerAction;

			protected void NotifyObservers()
			{
				observerAction?.Invoke();
			}
		}

		public class ElementValue<T> : ElementValue
		{
			private readonly UiDataStorageNode.DataValue<T> data;
			private T defaultValue;
			private T currentValue;

			public event Action<T, T> onDataValueChanged;
			public event Action<T, T> onDataValueAssigned;

			public ElementValue(UiDataStorageNode.DataValue<T> dataValue, T componentDefault)
			{
				data = dataValue;
				defaultValue = componentDefault;
				// Seeded here so that the first change is compared against the value in effect
				// when this was built.
				currentValue = Value;
				data.changed += OnDataChanged;
			}

			public T Value { get { return data.Assigned ? data.Value : defaultValue; } }

			/// <summary>
			/// Changes only the fallback. No events fire, and currentValue is not updated until the
			/// node next changes.
			/// </summary>
			public void UpdateDefault(T componentDefault)
			{
				defaultValue = componentDefault;
			}

			private void OnDataChanged()
			{
				T previousValue = currentValue;
				currentValue = Value;

				// Fires on every change while the node value is assigned, even when the new value
				// is equal; onDataValueChanged fires only when the effective value differs. With a
				// default of white and the node assigned white, only the assigned event fires.
				if (data.Assigned && onDataValueAssigned != null)
				{
					onDataValueAssigned(previousValue, currentValue);
				}

				if (!EqualityComparer<T>.Default.Equals(previousValue, currentValue) && onDataValueChanged != null)
				{
					onDataValueChanged(previousValue, currentValue);
				}

				// Observers hear of every change, equal or not, so an observing populator
				// refreshes either way.
				NotifyObservers();
			}
		}

		public class BooleanValue : ElementValue<bool> { public BooleanValue(UiDataStorageNode.BooleanValue data, bool value) : base(data, value) { } }
		public class FloatValue : ElementValue<float> { public FloatValue(UiDataStorageNode.FloatValue data, float value) : base(data, value) { } }
		public class IntegerValue : ElementValue<int> { public IntegerValue(UiDataStorageNode.IntegerValue data, int value) : base(data, value) { } }
		public class StringValue : ElementValue<string> { public StringValue(UiDataStorageNode.StringValue data, string value) : base(data, value) { } }
		public class LocalisationValue : ElementValue<string> { public LocalisationValue(UiDataStorageNode.LocalisationValue data, string value) : base(data, value) { } }
		public class ColourValue : ElementValue<Color> { public ColourValue(UiDataStorageNode.ColourValue data, Color value) : base(data, value) { } }
		public class SpriteValue : ElementValue<Sprite> { public SpriteValue(UiDataStorageNode.SpriteValue data, Sprite value) : base(data, value) { } }
		public class Vector3Value : ElementValue<Vector3> { public Vector3Value(UiDataStorageNode.Vector3Value data, Vector3 value) : base(data, value) { } }
		public class RectangleValue : ElementValue<Rect> { public RectangleValue(UiDataStorageNode.RectangleValue data, Rect value) : base(data, value) { } }
		public class FontValue : ElementValue<Font> { public FontValue(UiDataStorageNode.FontValue data, Font value) : base(data, value) { } }
		public class TextMeshProFontValue : ElementValue<TMP_FontAsset> { public TextMeshProFontValue(UiDataStorageNode.TextMeshProFontValue data, TMP_FontAsset value) : base(data, value) { } }
		public class EnumerationValue<TEnumeration> : ElementValue<TEnumeration> { public EnumerationValue(UiDataStorageNode.EnumerationValue<TEnumeration> data, TEnumeration value) : base(data, value) { } }
		#endregion

		#region Variables
		private bool setup;
		private bool dirty;

		public abstract UiDataStorageNode Node { get; }

		protected virtual bool useObservers { get { return false; } }
		#endregion

		#region Populator
		public abstract void Register(UiDataStorageNode node);

		protected abstract bool Setup();

		protected abstract void Refresh();

		protected virtual void Shutdown()
		{
		}

		public virtual void OnEditorRefresh()
		{
		}

		protected virtual void RegisterObservers()
		{
		}

		protected virtual void UnregisterObservers()
		{
		}

		protected void RegisterForObservation(ElementValue value)
		{
			value.observerAction += OnObservedValueChanged;
		}

		protected void UnregisterForObservation(ElementValue value)
		{
			value.observerAction -= OnObservedValueChanged;
		}

		private void OnObservedValueChanged()
		{
			dirty = true;
		}
		#endregion

		#region Unity messages
		protected virtual void LateUpdate()
		{
			if (!setup)
			{
				if (!Setup())
				{
					return;
				}

				setup = true;
				// Marked dirty so that an observing populator still gets its first Refresh
				// straight after Setup.
				dirty = true;

				if (useObservers)
				{
					RegisterObservers();
				}
			}

			// Without observers this refreshes on every frame.
			if (!useObservers || dirty)
			{
				// Cleared before Refresh, so a change raised during Refresh marks the populator
				// dirty again for the next frame.
				dirty = false;
				Refresh();
			}
		}

		public override void OnDestroy()
		{
			// Skipped when Setup never succeeded, so Shutdown and UnregisterObservers run only
			// after a successful setup.
			if (setup)
			{
				if (useObservers)
				{
					UnregisterObservers();
				}

				Shutdown();
				setup = false;
			}

			base.OnDestroy();
		}
		#endregion
	}
}
