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
    }
}
