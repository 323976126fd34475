/*
 * An empty Unity property attribute with no data, usable only as a marker on fields.
 */
namespace DallaVo
{
    using UnityEngine;

    public class EmbeddedScriptableObjectAttribute : PropertyAttribute
    {
    }
}
