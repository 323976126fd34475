/*
 * Base of metadata nodes; each is stored under its runtime type's name.
 */
namespace DallaVo.DataManagement
{
  public abstract class MetaDataStorageNode : DataStorageNode
  {
    public override string StorageIdentifier { get { return GetType().Name; } }
  }
}
