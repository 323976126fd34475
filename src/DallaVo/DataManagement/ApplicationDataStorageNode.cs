/*
 * Base for application data nodes, each identified by its concrete runtime class name.
 */
namespace DallaVo.DataManagement
{
  public abstract class ApplicationDataStorageNode : DataStorageNode
  {
    public override string StorageIdentifier { get { return GetType().Name; } }
  }
}
