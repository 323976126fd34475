/*
 * Adds a typed text value to the shared text node base, and includes that value's own references
 * when the node's references are remapped.
 */
using System;

using ValueType = DallaVo.Ui.UiDataStorageNode.IDataValue;

namespace DallaVo.Ui
{
    public abstract class UiDataStorageNodeTextCommon<TValue> : UiDataStorageNodeTextCommon
        where TValue : ValueType
    {
        public TValue text;
        
        public override void RemapReferences(ReferenceMap referenceMap)
        {
            base.RemapReferences(referenceMap);

            text.RemapReference(referenceMap);
        }
    }
}
