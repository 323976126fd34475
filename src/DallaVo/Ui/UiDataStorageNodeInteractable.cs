/*
 * Extends UiDataStorageNode with public fields: a press flag, a colour and two materials, plus
 * disabled counterparts of the colour and materials.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace DallaVo.Ui {
    public class UiDataStorageNodeInteractable : UiDataStorageNode {
        public BooleanValue pressEnabled;
        public ColourValue colour;
        public MaterialValue material;
        public MaterialValue textMaterial;

        public ColourValue disabledColour;
        public MaterialValue disabledMaterial;
        public MaterialValue disabledTextMaterial;
    }
}
