/*
 * Extends UiDataStorageNode with one public BooleanValue field, enabledSelf.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace DallaVo.Ui {
    public class UiDataStorageNodeEnable : UiDataStorageNode {
        public BooleanValue enabledSelf;
    }
}
