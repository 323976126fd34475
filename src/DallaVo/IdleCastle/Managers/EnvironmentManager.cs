/*
 * Switches the scene between day and night ambient light by tweening RenderSettings.ambientLight
 * with DOTween, and mirrors fever mode into an Animator "Fever" flag. Fever events from
 * LevelManager and WaveManager toggle the flag; the N and D keys start the night and day tweens.
 */
using UnityEngine;
using DG.Tweening;

namespace DallaVo.IdleCastle.Managers 
{
	public class EnvironmentManager : MonoBehaviour {	

		[SerializeField] private Color nightAmbient;
		[SerializeField] private Color dayAmbient;
		[SerializeField] private float animationTime;
		[SerializeField] private Ease ambientEaseType;

		private Animator animator;

		void Awake() {
			// Needs an Animator on the same GameObject; the fever handlers use it directly.
			animator = GetComponent<Animator> ();
		}

		void OnEnable() 
		{
			WaveManager.OnEndOfFeverWave += HandleEndOfFeverWave;
			LevelManager.OnFeverMode += HandleFeverMode;
		}

		private void HandleFeverMode ()
		{
			animator.SetBool ("Fever", true);
		}

		private void HandleEndOfFeverWave ()
		{
			animator.SetBool ("Fever", false);
		}

		void OnDisable() {
			WaveManager.OnEndOfFeverWave -= HandleEndOfFeverWave;
			LevelManager.OnFeverMode -= HandleFeverMode;
		}
		
		void Update () 
		{
			if (Input.GetKeyDown (KeyCode.N)) {
				NightTime ();
			}

			if(Input.GetKeyDown(KeyCode.D)) {
				DayTime ();
			}
		}

		public void NightTime ()
		{
			Animate (nightAmbient.r, nightAmbient.g, nightAmbient.b);
		}

		public void DayTime ()
		{
			Animate (dayAmbient.r, dayAmbient.g, dayAmbient.b);
		}

		/// <summary>
		/// Starts three separate tweens, one per channel, all with the same duration and ease. The
		/// alpha channel is not tweened.
		/// </summary>
		private void Animate (float r, float g, float b)
		{
			float oldR = RenderSettings.ambientLight.r;
			float oldG = RenderSettings.ambientLight.g;
			float oldB = RenderSettings.ambientLight.b;

			DOVirtual.Float (oldR, r, animationTime, UpdateRed).SetEase (ambientEaseType);
			DOVirtual.Float (oldG, g, animationTime, UpdateGreen).SetEase (ambientEaseType);
			DOVirtual.Float (oldB, b, animationTime, UpdateBlue).SetEase (ambientEaseType);
		}

		private void UpdateRed (float r) 
		{
			// Each channel updater rebuilds the color from the current values of the other two, so
			// the three tweens can write in any order without undoing each other; new Color(r, g,
			// b) sets alpha to 1.
			RenderSettings.ambientLight = new Color 
				(
					r,
					RenderSettings.ambientLight.g,
					RenderSettings.ambientLight.b
				);
		}

		private void UpdateGreen (float g) 
		{
			RenderSettings.ambientLight = new Color 
				(
					RenderSettings.ambientLight.r,
					g,
					RenderSettings.ambientLight.b
				);
		}

		private void UpdateBlue (float b) 
		{
			RenderSettings.ambientLight = new Color 
				(
					RenderSettings.ambientLight.r,
					RenderSettings.ambientLight.g,
					b
				);
		}
	}
}
