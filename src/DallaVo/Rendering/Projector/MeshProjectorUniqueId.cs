/*
 * Dictionary key for a MeshProjector, built from its Unity instance ID so that keys made from the
 * same projector are equal.
 */
namespace DallaVo.Rendering.Projector
{
    public class MeshProjectorUniqueId
    {
        public readonly int projectorId;
        public string id
        {
            get
            {
                // String form of the instance ID, used in error messages.
                return projectorId.ToString();
            }
        }
        
        public MeshProjectorUniqueId(MeshProjector meshProjector)
        {
            projectorId = meshProjector.GetInstanceID();
        }

        public override bool Equals(object obj)
        {
            // Objects of another runtime type, including subclasses, are never equal.
            if (obj == null || obj.GetType() != this.GetType())
            {
                return false;
            }
            MeshProjectorUniqueId b = (MeshProjectorUniqueId)obj;
            return this.projectorId == b.projectorId;
        }

        public override int GetHashCode()
        {
            // The instance ID itself serves as the hash, consistent with Equals.
            return this.projectorId;
        }
    }
}
