using System;
using System.IO;
using StandIn;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Pusteblume.Tests
{
	/// <summary>Each test starts from nothing: the stand-in is static, so tests run one at a time.</summary>
	public abstract class GameTest
	{
		protected GameTest()
		{
			Host.Reset(1);
			Host.Log = TextWriter.Null;
		}

		protected static T Find<T>() where T : UnityEngine.Object => UnityEngine.Object.FindObjectOfType<T>();

		protected static void NoExceptions() => Assert.Empty(Host.Exceptions);
	}
}
