namespace DallaVo.AssetManagement
{
	public partial class AssetBundleManager
	{
		/// <summary>
		/// One caller's wait on a LoadRequest: it receives the loaded object untyped, or the
		/// failure, exception or cancel.
		/// </summary>
		private interface ILoadEntry : IAsynchronousOperation<UnityEngine.Object>
		{
		}
	}
}
