using System;
using System.IO;
using UnityEngine;
using Xunit;

// The game keeps its state in statics, as Unity games do: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
	static class TestGame
	{
		/// <summary>Destroys every object of the stand-in and gives the prefs a new, empty save folder.</summary>
		public static void Fresh()
		{
			StandIn.Reset();
			Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "fenbetia-tests", Guid.NewGuid().ToString("N"));
		}
	}
}
