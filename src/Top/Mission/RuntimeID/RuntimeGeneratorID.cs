/*
 * Hands out increasing integer IDs from one counter, wrapping back to zero before int.MaxValue.
 */
using System;
using System.Threading;
using Brarorix.Injectro.Core;
using UnityEngine;

namespace Brarorix.Top.Mission.RuntimeID
{
	[Singleton]
	public class RuntimeGeneratorID : MonoBehaviour, IRuntimeGeneratorID
	{
		private int Id;

		/// <exception cref="Exception">read max id value</exception>
		public int GetUniqueID()
		{
			// For example, with Id at int.MaxValue - 1 it resets to -1, so the increment returns
			// 0.
			if (Id + 1 == int.MaxValue)
			{
				Id = -1;
			}

			Interlocked.Increment(ref Id);

			if (Id >= int.MaxValue - 1)
			{
				throw new Exception("ATTENTION! Read max id value!");
			}

			return Id;
		}
	}
}
