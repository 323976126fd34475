/*
 * Extends UiDataStorageNode with one public TextAnchorValue field, childAlignment.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace DallaVo.Ui {
    public class UiDataStorageNodeLayoutGroup : UiDataStorageNode {
        public TextAnchorValue childAlignment;
    }
}
