/*
 * Text node whose content is a plain string value, from which both its assigned state and its
 * assigned text are read.
 */
using DallaVo.Ui;
using Value = DallaVo.Ui.UiDataStorageNode.StringValue;

namespace DallaVo.Ui
{
    public class UiDataStorageNodeRawText : UiDataStorageNodeTextCommon<Value>
    {
        public override bool Assigned
        {
            get
            {
                return text.Assigned;
            }
        }

        public override string AssignedText
        {
            get
            {
                return text.Value;
            }
        }
    }
}
