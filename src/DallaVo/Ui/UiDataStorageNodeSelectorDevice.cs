/*
 * Selector node for device type whose state list offers three names while the current state is
 * fixed.
 */
using UnityEngine;

namespace DallaVo.Ui
{
   // A node for selecting by device type
   public class UiDataStorageNodeSelectorDevice : UiDataStorageNodeSelector
   {
      public override string[] StateStringList
      {
         get
         {
            // A new array is built on every read.
            string[] stateStringArray =
            {
               "iOS",
               "Android",
               "Unknown",
            };

            return stateStringArray;
         }
      }

      public override string CurrentStateString
      {
         get
         {
            // Every read returns this value, and assignments are discarded.
            return "Android";
         }

         set
         {
         }
      }
   }
}
