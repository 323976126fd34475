using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace DallaVo.Ui
{
	/// <summary>
	/// A TextMeshPro text whose font the editor can preview with another font asset.
	/// </summary>
	public class DallaVoTextMeshPro : TextMeshProUGUI, ISerializationCallbackReceiver
	{
		[NonSerialized]
		public TMP_FontAsset overrideFontAsset;

		public virtual void OnBeforeSerialize()
		{
		}

		public virtual void OnAfterDeserialize()
		{
		}
	}

	/// <summary>
	/// An image whose colour and material the editor can preview with other values.
	/// </summary>
	public class DallaVoImage : Image
	{
		[NonSerialized]
		public Color? overrideColour;

		[NonSerialized]
		public Material overrideMaterial;
	}

	/// <summary>
	/// A Text the text populators write through.
	/// </summary>
	public class TextElement : Text
	{
	}

	/// <summary>
	/// A Text whose font size is targetFontSize scaled by the size of a reference rectangle (the Text
	/// twin of ScaledTextMeshPro).
	/// </summary>
	public class ScaledText : Text
	{
		public enum Mode
		{
			Unscaled,
			Width,
			Height
		}

		public RectTransform referenceTransform = null;
		public Mode mode = Mode.Unscaled;
		public float targetSize = 0.0f;
		public int targetFontSize = 0;

		private float Scale
		{
			get
			{
				if (referenceTransform != null && targetSize > 0.0f)
				{
					switch (mode)
					{
						case Mode.Width:
							return referenceTransform.rect.width / targetSize;
						case Mode.Height:
							return referenceTransform.rect.height / targetSize;
					}
				}

				return 1.0f;
			}
		}

		protected virtual void LateUpdate()
		{
			if (targetFontSize > 0)
			{
				fontSize = Mathf.RoundToInt(targetFontSize * Scale);
			}
		}
	}

	/// <summary>
	/// A layout element whose set sizes (those not negative) are multiplied by scale.
	/// </summary>
	public class ScaledLayoutElement : LayoutElement
	{
		[SerializeField]
		private float scale = 1.0f;

		private float Scaled(float size)
		{
			return size >= 0.0f ? size * scale : size;
		}

		public override float minWidth { get { return Scaled(base.minWidth); } set { base.minWidth = value; } }
		public override float minHeight { get { return Scaled(base.minHeight); } set { base.minHeight = value; } }
		public override float preferredWidth { get { return Scaled(base.preferredWidth); } set { base.preferredWidth = value; } }
		public override float preferredHeight { get { return Scaled(base.preferredHeight); } set { base.preferredHeight = value; } }
		public override float flexibleWidth { get { return Scaled(base.flexibleWidth); } set { base.flexibleWidth = value; } }
		public override float flexibleHeight { get { return Scaled(base.flexibleHeight); } set { base.flexibleHeight = value; } }
	}

	/// <summary>
	/// Marks the screen area its rectangle covers as hidden by the ui while it is active.
	/// </summary>
	public class Occluder : MonoBehaviour
	{
		[SerializeField]
		private Canvas canvas;

		public bool GetOccludedArea(out Rect area)
		{
			RectTransform rectTransform = transform as RectTransform;
			if (isActiveAndEnabled && rectTransform != null)
			{
				area = rectTransform.GetScreenRectangle(canvas);
				return true;
			}

			area = default(Rect);
			return false;
		}
	}

	/// <summary>
	/// Moves its rectangle onto the given screen rectangle while enabled.
	/// </summary>
	public class RectTransformFollower : MonoBehaviour
	{
		[SerializeField]
		private Canvas canvas;

		[NonSerialized]
		public Rect rectangle;

		protected virtual void LateUpdate()
		{
			((RectTransform)transform).SetScreenRectangle(canvas, rectangle);
		}
	}

	/// <summary>
	/// A sprite kept in its own asset, so it can be loaded by name.
	/// </summary>
	public class SpriteReference : ScriptableObject
	{
		public Sprite sprite;
	}

	[Serializable]
	public struct AnchorInfo
	{
		public float left;
		public float right;
		public float top;
		public float bottom;

		public AnchorInfo(float left, float right, float top, float bottom)
		{
			this.left = left;
			this.right = right;
			this.top = top;
			this.bottom = bottom;
		}
	}

	/// <summary>
	/// What an action called back by a node wants next: to be called again or to be removed.
	/// </summary>
	public enum ActionState
	{
		Continue,
		Stop
	}
}
