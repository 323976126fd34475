/*
 * Stores a progress float and falls back to a serialized default when nothing is assigned; with
 * defaultValue 0 and no value set, Progress reads 0.
 */
using DallaVo.Ui;
using UnityEngine;
using Value = DallaVo.Ui.UiDataStorageNode.FloatValue;

namespace DallaVo.Ui
{
    public class UiDataStorageNodeProgress : UiDataStorageNode
    {
        public Value progressValue;

        [SerializeField]
        private float defaultValue = 0f;

        public virtual float Progress
        {
            get
            {
                if (progressValue.Assigned == false)
                {
                    return defaultValue;
                }
                return progressValue.Value;
            }
            set
            {
                progressValue.Value = value;
            }
        }
    }
}
