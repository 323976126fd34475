/*
 * Asset for application data, whose nodes are declared as ApplicationDataStorageNode.
 */
using System;

namespace DallaVo.DataManagement
{
  public class ApplicationDataStorageAsset : DataStorageAsset
  {
    public override Type BaseNodeType { get { return typeof(ApplicationDataStorageNode); } }
  }
}
