using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace DallaVo.Ui
{
    /// <summary>
    /// Outputs the text with a typewriter effect.
    /// </summary>
    public class UiTypewriteTextPopulator : UiTextPopulator
    {
        public float letterPause;

        /// <summary>
        /// The details of the typewrite.
        /// </summary>
        private AnimationTypewrite typewrite;

        /// <summary>
        /// The running typewrite animation, if any.
        /// </summary>
        private Coroutine typewriteRoutine;

        /// <summary>
        /// Initialises a typewrite animation.
        /// </summary>
        protected override void Refresh()
        {
            base.Refresh();
            
            if (!string.IsNullOrEmpty(text.text))
            {
                if (typewriteRoutine != null)
                {
                    StopCoroutine(typewriteRoutine);
                }
                typewrite = new AnimationTypewrite(text.text, letterPause);
                text.text = "";
                
                typewriteRoutine = StartCoroutine(UpdateAnimation());
            }
        }

        /// <summary>
        /// Applies the next step of the animation.
        /// </summary>
        /// <returns>Waits until the next frame</returns>
        private IEnumerator UpdateAnimation()
        {
            typewrite.Play();

            while(!typewrite.Complete)
            {
                typewrite.Update(Time.deltaTime);
                text.text = typewrite.Text;
                
        		yield return null;
            }
        }
    }
}
