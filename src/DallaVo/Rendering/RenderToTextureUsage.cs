/*
 * Holds one reference to a shared RenderToTexture instance through RenderManager while this
 * component is enabled. Awake builds the key only when a creator is assigned. Start looks up the
 * manager and makes the first acquire, OnEnable acquires again on each later enable, and OnDisable
 * releases.
 */
using DallaVo.UnityWrapper;
using UnityEngine;

namespace DallaVo.Rendering
{
    public class RenderToTextureUsage : BaseNotificationBehaviour
    {
        [SerializeField]
        private RenderToTextureCreator renderToTexture;
        [SerializeField]
        private string renderToTextureId;
        private RenderManager renderManager;
        private RenderToTextureUniqueId renderToTextureUniqueId;
        
        public override void Awake()
        {
            base.Awake();
            if (renderToTexture != null)
            {
                // A null renderToTextureId is allowed; the key treats it as a distinct value.
                renderToTextureUniqueId = new RenderToTextureUniqueId(renderToTexture, renderToTextureId);
            }
        }

        protected override void Start()
        {
            base.Start();
            if (Initialiser != null)
            {
                renderManager = Initialiser.GetManager<RenderManager>();
                if (renderToTextureUniqueId != null)
                {
                    renderManager.AcquireRenderToTexture(renderToTextureUniqueId);
                }
            }
        }

        /// <summary>
        /// On the first enable renderManager is still null, because OnEnable runs before Start, so
        /// only Start acquires; later re-enables acquire here, which keeps each acquire paired with
        /// one release in OnDisable.
        /// </summary>
        protected override void OnEnable()
        {
            base.OnEnable();
            if (renderManager != null && renderToTextureUniqueId != null)
            {
                renderManager.AcquireRenderToTexture(renderToTextureUniqueId);
            }
        }

        protected override void OnDisable()
        {
            if (renderManager != null && renderToTextureUniqueId != null)
            {
                renderManager.ReleaseRenderToTexture(renderToTextureUniqueId);
            }
            base.OnDisable();
        }

        /// <summary>
        /// The references are cleared after the release in OnDisable, which Unity runs before
        /// OnDestroy.
        /// </summary>
        public override void OnDestroy()
        {
            base.OnDestroy();
            renderManager = null;
            renderToTextureUniqueId = null;
        }
    }
}
