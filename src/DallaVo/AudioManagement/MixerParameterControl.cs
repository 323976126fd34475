/*
 * Fades exposed audio mixer parameters at a fixed rate per second and writes them back every
 * frame. A fade starts from the parameter's current mixer value and is stored per parameter name.
 * Update must run once per frame to step every stored fade by Time.deltaTime and write the result
 * with SetFloat. A direct set or StopOverridingAll drops pending fades so they stop overwriting
 * the mixer.
 */
using System;
using DallaVo.Collections.Generic;
using DallaVo.Execution;
using UnityEngine;
using UnityEngine.Audio;

namespace DallaVo.AudioManagement
{
	internal class MixerParameterControl
	{
		private AudioMixer audioMixer;
		private readonly DeferredDictionary<string, ParameterTransition> parameterTransitions;
		
		public AudioMixer AudioMixer
		{
			get
			{
				return audioMixer;
			}
		}
		
		public float GetParameterValue(string parameter)
		{
			float value;
			if(!audioMixer.GetFloat(parameter, out value))
			{
				throw new ArgumentException("Trying to get float from parameter: '" + parameter + "' on mixer: '" + audioMixer.name + "' but the parameter doesn't exist / isn't exposed");
			}
			
			return value;
		}

		public MixerParameterControl(AudioMixer setAudioMixer)
		{
			audioMixer = setAudioMixer;
			
			parameterTransitions = new DeferredDictionary<string, ParameterTransition>();
		}
		
		public void SetParameterValue(string parameter, float value)
		{
			// Dropped first so that a running fade does not overwrite this value on the next
			// Update.
			parameterTransitions.Remove(parameter);
			
			if(!audioMixer.SetFloat(parameter, value))
			{
				throw new ArgumentException("Trying to set float on parameter: '" + parameter + "' on mixer: '" + audioMixer.name + "' but the parameter doesn't exist / isn't exposed");
			}
		}
		
		public void TransitionParameterFloat(string parameter, float floatValue, float transitionDeltaPerSecond, Action onComplete = null)
		{
			// An unexposed parameter throws here before anything is stored; assigning by key
			// replaces any running fade on the parameter, and that fade's onComplete never runs.
			ParameterTransition transition = new ParameterTransition(GetParameterValue(parameter), floatValue, transitionDeltaPerSecond, onComplete);
			
			parameterTransitions[parameter] = transition;
		}
		
		public void Update()
		{
			var parameterTransitionKeys = parameterTransitions.Keys;
			float timeStep = Time.deltaTime;
			foreach(string parameter in parameterTransitionKeys)
			{
				ParameterTransition transition =  parameterTransitions[parameter];

				// onComplete fires inside this call, before the final value is written to the
				// mixer below.
				UpdateState updateState = transition.Update(timeStep);
				float newValue = transition.CurrentValue;
				bool parameterWasSet = audioMixer.SetFloat(parameter, newValue);
				
				// Removed before the exposure check, so a finished fade is dropped even when the
				// write failed and the exception is thrown.
				if(updateState == UpdateState.Finished)
				{
					parameterTransitions.Remove(parameter);
				}
				
				if(!parameterWasSet)
				{
					throw new ArgumentException("Trying to set float on parameter: '" + parameter + "' on mixer: '" + audioMixer.name + "' but the parameter doesn't exist / isn't exposed");
				}
			}
		}

		public void StopOverridingAll()
		{
			// Parameters keep the last values written, and the cleared fades' completion callbacks
			// are not called.
			parameterTransitions.Clear();
		}
	}
}
