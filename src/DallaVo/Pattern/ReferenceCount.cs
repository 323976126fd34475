/*
 * Wraps a data value with a counter, starting at zero, that Acquire raises and Release lowers;
 * Release throws InvalidOperationException rather than let the count go below zero.
 */
using System;

namespace DallaVo.Pattern
{
	public class ReferenceCount<TData> : IReferenceCount
	{
		public TData data
		{
			get;
			private set;
		}

		public ReferenceCount(TData data)
		{
			this.data = data;
		}

		public int referenceCount
		{
			get;
			private set;
		}

		public void Acquire()
		{
			referenceCount++;
		}

		public void Release()
		{
			if (referenceCount == 0)
			{
				throw new InvalidOperationException("Reference count is already 0, cannot release any more.");
			}

			referenceCount--;
		}
	}
}
