/*
 * When a counter text is linked, Progress comes from its animated value. InverseLerp maps the
 * value onto 0–1 between minimumValue and maximumValue, clamped. For example, min 0, max 200 and
 * current 50 give 0.25.
 */
using UnityEngine;

namespace DallaVo.Ui
{
	public class UiDataStorageNodeNumberCountProgress : UiDataStorageNodeProgress
	{
		[SerializeField] private UiDataStorageNodeNumberCountText numberCountText;
		public float minimumValue;
		public float maximumValue;

		public override float Progress
		{
			get
			{
				if (numberCountText != null)
					return Mathf.InverseLerp(minimumValue, maximumValue, (float)numberCountText.RawCurrentValue);
				else
					return base.Progress;
			}
			// The setter writes to base, which the getter ignores while numberCountText is linked.
			set { base.Progress = value; }
		}

		public override void RemapReferences(ReferenceMap referenceMap)
		{
			base.RemapReferences(referenceMap);
			referenceMap.TryRemap(ref numberCountText);
		}
	}
}
