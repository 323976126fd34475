/*
 * A data storage whose assets are of type MetaDataStorageAsset.
 */
using System;

namespace DallaVo.DataManagement
{
  public class MetaDataStorage : DataStorage
  {
    public override Type AssetType { get { return typeof(MetaDataStorageAsset); } }
  }
}
