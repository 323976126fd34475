/*
 * Exposes the screen rectangle of the first instance of another transform node, and keeps that
 * link valid when references are remapped.
 */
using DallaVo.Ui;
using UnityEngine;

namespace DallaVo.Ui
{
    public class UiDataStorageNodeRectTransformFollower : UiDataStorageNode
    {
        [SerializeField]
        private UiDataStorageNodeTransform followedTransform;

        public override void RemapReferences(ReferenceMap referenceMap)
        {
            base.RemapReferences(referenceMap);

            followedTransform = referenceMap.Remap<UiDataStorageNodeTransform>(followedTransform);
        }

        public Rect Rectangle
        {
            get
            {
                return followedTransform.FirstInstanceRectangle;
            }
        }

        /// <summary>
        /// Reports whether the followed node has at least one instance, which is what Rectangle
        /// reads from.
        /// </summary>
        public bool HasRectangle
        {
            get
            {
                return followedTransform.InstanceCount > 0;
            }
        }
    }
}
