/*
 * Holds an application data asset, exposing the inherited serialized asset cast to
 * ApplicationDataStorageAsset, the type it reports through AssetType.
 */
using System;

namespace DallaVo.DataManagement
{
  public class ApplicationDataStorage : DataStorage
  {
    public override Type AssetType { get { return typeof(ApplicationDataStorageAsset); } }

    public ApplicationDataStorageAsset ApplicationAsset { get { return (ApplicationDataStorageAsset)asset; } }
  }
}
