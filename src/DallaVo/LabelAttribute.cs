using UnityEngine;

namespace DallaVo
{
    /// <summary>
    /// Gives a serialised field the label shown for it in place of its name.
    /// </summary>
    public class LabelAttribute : PropertyAttribute
    {
        public readonly string label;

        public LabelAttribute(string label)
        {
            this.label = label;
        }
    }
}
