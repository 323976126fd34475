/*
 * Holds the values for an animated image sequence: sprites, colour, disabled flag, playback speed
 * and current index.
 */
using DataModuleExtensions = DallaVo.DataManagement.DataStorage.DataModuleExtensions;

namespace DallaVo.Ui
{
	/// <summary>
	/// Properties for UI image sequences.
	/// </summary>
	public class UiDataStorageNodeImageSequence : UiDataStorageNode
	{
		public SpriteArrayValue spriteArray;
		public ColourValue colour;
		public BooleanValue disabled;
		public FloatValue speed;
		public IntegerValue index;
	}
}
