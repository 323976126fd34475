/*
 * Enumeration selector over four screen quadrants, with a helper that maps bottom and left flags
 * to a quadrant; for example, bottom and not left gives BottomRight, and neither gives TopRight.
 */
namespace DallaVo.Ui
{
	public class UiDataStorageNodeSelectorQuadrant : UiDataStorageNodeSelectorEnumeration<UiDataStorageNodeSelectorQuadrant.Quadrant>
	{
		public enum Quadrant
		{
			BottomLeft,
			TopLeft,
			TopRight,
			BottomRight,
		}

		public static Quadrant GetQuadrant(bool bottom, bool left)
		{
			if (left)
			{
				if (bottom)
				{
					return Quadrant.BottomLeft;
				}

				return Quadrant.TopLeft;
			}

			if (bottom)
			{
				return Quadrant.BottomRight;
			}

			return Quadrant.TopRight;
		}

	}
}
