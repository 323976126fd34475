/*
 * Key for a shared RenderToTexture instance: equal when both the creator and the id string match.
 */
namespace DallaVo.Rendering
{
    public class RenderToTextureUniqueId
    {
        public readonly RenderToTextureCreator renderToTexture;
        public readonly string id;
        
        public RenderToTextureUniqueId(RenderToTextureCreator renderToTexture, string id)
        {
            this.renderToTexture = renderToTexture;
            this.id = id;
        }

        public override bool Equals(object obj)
        {
            // The creator is compared with Unity's == operator and the id with string equality, so
            // two null ids match.
            return obj is RenderToTextureUniqueId b && this.renderToTexture == b.renderToTexture && this.id == b.id;
        }

        public override int GetHashCode()
        {
            // A null creator hashes as 0 and a null id as an empty string, keeping the hash
            // consistent with Equals.
            return (this.renderToTexture != null ? this.renderToTexture.GetHashCode() : 0) ^ (this.id ?? "").GetHashCode();
        }
    }
}
