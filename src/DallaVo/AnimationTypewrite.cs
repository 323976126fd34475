/*
 * Tracks elapsed play time and derives the visible start of a text from it: Update adds time only
 * between Play and Stop, and Text shows one more letter per letterPause.
 */
namespace DallaVo
{
	/// <summary>
	/// Reveals a text one letter per letterPause seconds while playing.
	/// </summary>
	public class AnimationTypewrite
	{
		private readonly string fullText;
		private readonly float letterPause;
		private float time;
		private bool playing;

		public AnimationTypewrite(string text, float letterPause)
		{
			fullText = text ?? string.Empty;
			this.letterPause = letterPause;
		}

		public float TotalDuration { get { return fullText.Length * letterPause; } }

		public bool Complete { get { return time >= TotalDuration; } }

		public string Text
		{
			get
			{
				// For example, a pause of 0.1 and a time of 0.35 show 3 letters; a pause of zero
				// or less shows the whole text.
				int length = letterPause > 0.0f ? System.Math.Min(fullText.Length, (int)(time / letterPause)) : fullText.Length;
				return fullText.Substring(0, length);
			}
		}

		public void Play()
		{
			playing = true;
		}

		public void Stop()
		{
			playing = false;
		}

		public void Update(float deltaTime)
		{
			if (playing)
			{
				time += deltaTime;
			}
		}
	}
}
