using UnityEngine;
using UnityEngine.UI;

namespace DallaVo.Ui
{
   // A node for storing data related to an layout element instance with a user defined size.
   public class UiDataStorageNodeResizableLayoutElement : UiDataStorageNode
   {
      //!@kvpTitle Stores the size state of the node \ prefab
      //!@kvpHint Set this value [False] to use the normal size \ [True] to use an expanded size.
      public UiDataStorageNode.BooleanValue expanded = null;
   }
}
