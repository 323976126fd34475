using UnityEngine;

namespace DallaVo.Ui
{
    public class ScaledTextMeshPro : DallaVoTextMeshPro
    {
        public RectTransform referenceTransform = null;
        public enum Mode
        {
            Unscaled, // normal operation. Font ignores reference transform completely
            Width, // text size is measured as font size with a reference width equal
                   // to targetSize. In other words, if the
                   // reference rect is twice targetSize, the text will be twice as big.
                   // The same then applies to font minimum and maximum width.
            Height // same as Width except measures the reference height.
        }
        public Mode mode = Mode.Unscaled;
        public float targetSize = 0.0f;
        public float targetFontSize = 0.0f; // equal to this.fontSize
        public float targetFontMinimumSize = 0.0f; // equal to this.fontSizeMin
        public float targetFontMaximumSize = 0.0f; // equal to this.fontSizeMax

        public override void OnAfterDeserialize()
        {
            base.OnAfterDeserialize();
            if (targetFontSize == 0.0f)
            {
                targetFontSize = fontSize;
            }
            if (targetFontMinimumSize == 0.0f)
            {
                targetFontMinimumSize = fontSizeMin;
            }
            if (targetFontMaximumSize == 0.0f)
            {
                targetFontMaximumSize = fontSizeMax;
            }
        }

        private float Scale
        {
            get
            {
                if (referenceTransform != null)
                {
                    switch (mode)
                    {
                        case Mode.Width:
                            return (referenceTransform.rect.width / targetSize);
                        case Mode.Height:
                            return (referenceTransform.rect.height / targetSize);
                    }
                }
                return 1.0f;
            }
        }

        protected override void GenerateTextMesh()
        {
            if (enableAutoSizing)
            {
                fontSizeMin = targetFontMinimumSize * Scale;
                fontSizeMax = targetFontMaximumSize * Scale;
            }
            else
            {
                fontSize = targetFontSize * Scale;
            }
            base.GenerateTextMesh();
        }
    }
}
