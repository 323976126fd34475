/*
 * Single persistent root component. The first Awake records itself in Instance and, in play mode
 * only, creates an unhandled-exception handler; a second instance throws. OnDestroy of the recorded
 * root clears Instance, so a later access can build a new root.
 */
using System;

using UnityEngine;

using DallaVo.Helper;
using DallaVo.UnityWrapper;

namespace DallaVo.Hierarchy
{
	public class DallaVoRoot : UnityBehaviour
	{
		private UnhandledExceptionHandler exceptionHandler;

		public static DallaVoRoot Instance { get; private set; }

		public override void Awake()
		{
			base.Awake();

			if (Instance == null)
			{
				if (Application.isPlaying)
				{
					exceptionHandler = new UnhandledExceptionHandler();
				}

				Instance = this;
			}
			else
			{
				throw new InvalidOperationException("You can only ever instantiate one DallaVoRoot.");
			}
		}

		public override void OnDestroy()
		{
			DisposableHelper.DisposeAndMakeDefault(ref exceptionHandler);

			if (Instance == this)
			{
				Instance = null;
			}

			base.OnDestroy();
		}
	}
}
