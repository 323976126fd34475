/*
 * Declares marker attribute types and a serialisation-control interface for subclasses to use; the
 * behaviour itself adds no members to UnityBehaviour.
 */
namespace DallaVo
{
    /// <summary>
    /// Behaviour base class that declares the attributes used to control prefab serialisation.
    /// </summary>
    public class ExtendedSerialisationBehaviour : UnityBehaviour
    {
        #region Nested Types

        public interface ISerialisationControl
        {
            bool AllowPrefabReferences { get; }
        }

        public class ExtendedAttribute : System.Attribute {}

        public class IgnorePrefabSerialisationAttribute : ExtendedAttribute {}

        public class NullPrefabSerialisationAttribute : ExtendedAttribute {}

        #endregion
    }
}
