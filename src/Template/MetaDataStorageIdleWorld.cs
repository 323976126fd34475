/*
 * One row of the "Worlds" sheet: a world's name, the level that unlocks it, and a value with a
 * cost for each setting of the input, processing, product and output stages. All stage numbers are
 * floats, and the display name is the world string itself.
 */
using DallaVo.DataManagement;

namespace Template
{
	[DataStorageNode.Sheet("Worlds")]
	public class MetaDataStorageIdleWorld : MetaDataStorageNode
	{
		[DataStorageNode.Column("World")]
		public string world;
		[DataStorageNode.Column("Unlock Level")]
		public int unlockLevel;
		/// <summary>
		/// From here the columns come in pairs, a value followed by its cost, and each attribute
		/// names the sheet column the field is read from.
		/// </summary>
		[DataStorageNode.Column("Input Rate")]
		public float inputRate;
		[DataStorageNode.Column("Input Rate Cost")]
		public float inputRateCost;
		[DataStorageNode.Column("Input Capacity 1")]
		public float inputCapacity1;
		[DataStorageNode.Column("Input Capacity 1 Cost")]
		public float inputCapacity1Cost;
		[DataStorageNode.Column("Input Capacity 2")]
		public float inputCapacity2;
		[DataStorageNode.Column("Input Capacity 2 Cost")]
		public float inputCapacity2Cost;
		[DataStorageNode.Column("Product Value")]
		public float productValue;
		[DataStorageNode.Column("Product Cost")]
		public float productCost;
		[DataStorageNode.Column("Processing Speed")]
		public float processingSpeed;
		[DataStorageNode.Column("Processing Cost")]
		public float processingCost;
		[DataStorageNode.Column("Processing Cap 1")]
		public float processingCap1;
		[DataStorageNode.Column("Processing Cap 1 Cost")]
		public float processingCap1Cost;
		[DataStorageNode.Column("Processing Cap 2")]
		public float processingCap2;
		[DataStorageNode.Column("Processing Cap 2 Cost")]
		public float processingCap2Cost;
		[DataStorageNode.Column("Output Rate")]
		public float outputRate;
		[DataStorageNode.Column("Output Rate Cost")]
		public float outputRateCost;
		[DataStorageNode.Column("Output Capacity 1")]
		public float outputCapacity1;
		[DataStorageNode.Column("Output Capacity 1 Cost")]
		public float outputCapacity1Cost;
		[DataStorageNode.Column("Output Capacity 2")]
		public float outputCapacity2;
		[DataStorageNode.Column("Output Capacity 2 Cost")]
		public float outputCapacity2Cost;

		/// <summary>
		/// Returns the world name unchanged, unlike most rows, which add level or index text.
		/// </summary>
		public override string GetDisplayName(int index, DataStorageNode[] nodeList)
		{
			return world;
		}
	}
}
