/*
 * Swaps an Image's or DallaVoImage's sprite and colour according to the selector's current state.
 * Setup records the image's starting sprite and colour as defaults, then gives each state that has
 * an image node wrappers that fall back to those defaults. Refresh applies the matching state's
 * values, or the defaults when no valid state matches. OnEditorRefresh previews one chosen state
 * through the override fields.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;

namespace DallaVo.Ui
{
	public class UiSelectorPopulatorImage : UiSelectorPopulator
	{
		[SerializeField]
		private Image image;
		[SerializeField]
		private DallaVoImage dallaVoImage;
		/// <summary>
		/// Index of the state previewed by OnEditorRefresh; an index past the end of the list
		/// previews nothing.
		/// </summary>
		[SerializeField]
		private int editorStateIndex;
		[SerializeField]
		private State[] stateList;
		/// <summary>
		/// Captured in Initialise from the image before any state is applied, and used both as
		/// fallbacks for the wrappers and when no state matches.
		/// </summary>
		Sprite defaultSprite;
		Color defaultColour;

		/// <summary>
		/// Returns a new array on each call, in the same order as the state list.
		/// </summary>
		public string[] StateNameList 
		{
			get 
			{
				return Array.ConvertAll(stateList, item => item.state);
			}
		}

		[Serializable]
		class State
		{
			[SerializeField]
			[UiDataStorageNodeSelector.State]
			public string state;
			public SpriteValue spriteValue;
			public ColourValue colourValue;
			[SerializeField]
			[ExtendedSerialisationBehaviour.NullPrefabSerialisation]
			public UiDataStorageNodeImage imageData;

			/// <summary>
			/// Only a state with an image node gets wrappers in Initialise; Refresh treats any
			/// other state like a missing match.
			/// </summary>
			public bool Valid
			{
				get
				{
					return imageData != null;
				}
			}

			public void Initialise(UiSelectorPopulatorImage selectorImage)
			{
				spriteValue = new SpriteValue(imageData.sprite, selectorImage.defaultSprite);
				colourValue = new ColourValue(imageData.colour, selectorImage.defaultColour);
			}
		}

		public override void Dereference(HashSet<GameObject> dereferenceGameObjectSet, HashSet<Component> componentList)
		{
		}
		
		public override void OnEditorRefresh()
		{
			base.OnEditorRefresh();
			// When the plain Image is set it takes precedence, and only its sprite is previewed;
			// colour and material are previewed only through the DallaVoImage.
			var state = stateList != null && stateList.Length > editorStateIndex ? stateList[editorStateIndex] : null;
			if (image != null)
			{
				image.overrideSprite = state != null && state.imageData != null && state.imageData.sprite.Assigned ? state.imageData.sprite.Value : null;
			}
			else if(dallaVoImage != null)
			{
				dallaVoImage.overrideSprite = state != null && state.imageData != null && state.imageData.sprite.Assigned ? state.imageData.sprite.Value : null;
				// An unassigned colour yields a null override rather than a default colour.
				dallaVoImage.overrideColour = state != null && state.imageData != null && state.imageData.colour.Assigned ? state.imageData.colour.Value : (Color?)null;
				dallaVoImage.overrideMaterial = state != null && state.imageData != null && state.imageData.material.Assigned ? state.imageData.material.Value : null;
			}
		}

		override protected bool Setup()
		{
			// At least one of the two image components must be set.
			if (base.Setup() && (image != null || dallaVoImage != null) && stateList != null)
			{
				Initialise();
				return true;
			}
			return false;
		}

		/// <summary>
		/// When both components are set, the DallaVoImage is the one read and written here, while
		/// the editor preview uses the Image.
		/// </summary>
		Sprite ImageSprite
		{
			get 
			{
				return dallaVoImage != null ? dallaVoImage.sprite : image.sprite;
			}
			set
			{
				if (dallaVoImage != null)
				{
					dallaVoImage.sprite = value;
				}
				else
				{
					image.sprite = value;
				}
			}
		}

		Color ImageColor
		{
			get
			{
				return dallaVoImage != null ? dallaVoImage.color : image.color;
			}
			set
			{
				if (dallaVoImage != null)
				{
					dallaVoImage.color = value;
				}
				else
				{
					image.color = value;
				}
			}
		}

		protected void Initialise()
		{
			defaultSprite = ImageSprite;
			defaultColour = ImageColor;

			foreach (var state in stateList)
			{
				if (state.Valid)
				{
					state.Initialise(this);
				}
			}
		}
		
		protected override void Refresh()
		{
			var currentState = selectorData.CurrentStateString;
			// The first state whose name equals the whole current string is used; unlike the
			// enable selector, no splitting on '|' is done.
			var state = Array.Find(stateList, item => item.state == currentState);
			if (state != null && state.Valid)
			{
				ImageSprite = state.spriteValue.Value;
				ImageColor = state.colourValue.Value;
			}
			else
			{
				ImageSprite = defaultSprite;
				ImageColor = defaultColour;
			}
		}
	}
}
