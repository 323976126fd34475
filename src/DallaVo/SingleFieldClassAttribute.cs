/*
 * A Unity property attribute that records one field name, fixed when applied.
 */
namespace DallaVo
{
    using UnityEngine;

    public class SingleFieldClassAttribute : PropertyAttribute
    {
        /// <summary>
        /// Readonly, so only the constructor sets it.
        /// </summary>
        public readonly string fieldName;

        public SingleFieldClassAttribute(string singleFieldName)
        {
            fieldName = singleFieldName;
        }
    }
}
