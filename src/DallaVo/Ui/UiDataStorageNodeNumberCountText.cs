using DataModuleExtensions = DallaVo.DataManagement.DataStorage.DataModuleExtensions;
using System;
using UnityEngine;
using LocalisationModuleExtensions = DallaVo.Localisation.LocalisationModuleExtensions;

namespace DallaVo.Ui
{
	/// <summary>
	/// Animates a number counting from a start value to a target value. SetCountValues stores both
	/// values and sets the linked animation's duration. RawCurrentValue interpolates them by the
	/// animation's normalised playback time. FormatText pushes the current value through SetNumber
	/// before base formatting, so the text shows the count at that moment. RemapReferences
	/// retargets the animation link.
	/// </summary>
	public class UiDataStorageNodeNumberCountText : UiDataStorageNodeNumberText
	{
		[SerializeField] private float linearDuration = 1f;
		public UiDataStorageNodeAnimate animateCountDataStorage;
		[SerializeField] private bool perInterval;

		public double StartValue { get; private set; }
		public double TargetValue { get; private set; }

        public double CurrentValue
        {
            get
            {
                double currentValue = RawCurrentValue;
                
                // Only floor and ceiling are applied here. The other options return the raw value,
                // and SetNumber rounds again by the same option.
                switch (valueRoundingOption)
                {
                    case UiDataStorageNodeNumberText.ValueRoundingOption.FloorToInt:
                        currentValue = Math.Floor(currentValue);
                        break;
                    case UiDataStorageNodeNumberText.ValueRoundingOption.CeilingToInt:
                        currentValue = Math.Ceiling(currentValue);
                        break;
                }

                return currentValue;
            }
        }

        static double Lerp(double start, double target, float alpha)
		{
			return start + (target - start) * alpha;
		}

		public double RawCurrentValue
		{
			get
			{
				// The alpha is not clamped here, so a playback time outside 0–1 would extrapolate
				// past the start or target.
				float alpha = animateCountDataStorage.NormalizedPlaybackTime;
				return Lerp(StartValue, TargetValue, alpha);
			}
		}

		public void SetCountValues(double startValue, double targetValue)
		{
			StartValue = startValue;
			TargetValue = targetValue;
			// With perInterval set, the duration scales with the distance. For example,
			// linearDuration 0.05 counting from 100 to 300 gives 0.05 × 200 = 10. Otherwise every
			// count takes linearDuration.
			animateCountDataStorage.SetAnimationTimeValues(perInterval ? 
				linearDuration * (float)Math.Abs(TargetValue - StartValue) : linearDuration);
		}

		protected override string FormatText(string originalText)
		{
			SetNumber(CurrentValue);
			return base.FormatText(originalText);
		}

		public override void RemapReferences(ReferenceMap referenceMap)
		{
			base.RemapReferences(referenceMap);
			referenceMap.TryRemap(ref animateCountDataStorage);
		}
	}
}
