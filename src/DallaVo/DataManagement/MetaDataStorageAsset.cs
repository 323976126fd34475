/*
 * A storage asset whose nodes derive from MetaDataStorageNode.
 */
using System;

namespace DallaVo.DataManagement
{
  public class MetaDataStorageAsset : DataStorageAsset
  {
    public override Type BaseNodeType { get { return typeof(MetaDataStorageNode); } }
  }
}
