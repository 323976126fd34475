namespace DallaVo.Pattern
{
	/// <summary>
	/// Marks the interface through which a behaviour is set up and reached (see
	/// HierarchyHelper.SetupBehaviours).
	/// </summary>
	public interface IProxy
	{
	}
}
