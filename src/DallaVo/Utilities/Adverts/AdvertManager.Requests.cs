/*
 * Exposes the advert platform read-only and defines a private holder pairing an optional
 * completion callback with an optional failure callback.
 */
using System;

namespace DallaVo.Utilities.Adverts
{
	public abstract partial class AdvertManager
	{
		public IAdvertPlatform Platform { get { return platform; } }

		private class Request
		{
			public readonly Action Complete;
			public readonly Action<string> Failed;
			public Request( Action onComplete = null, Action<string> onFailed = null)
			{
				Complete = onComplete;
				Failed = onFailed;
			}
		}
	}
}
