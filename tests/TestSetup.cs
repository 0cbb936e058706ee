using System;
using System.IO;
using System.Reflection;
using FenbeTia;
using ObvaTro.CloudOnce;
using UnityEngine;
using Xunit;

// The game keeps its state in statics, as Unity games do: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
	static class TestGame
	{
		/// <summary>
		/// A new install: destroys every object of the stand-in, gives the prefs a new, empty save folder and puts the
		/// game's saved values back to their defaults (the load keeps a number in memory whose key the save lacks).
		/// </summary>
		public static void Fresh()
		{
			StandIn.Reset();
			Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "fenbetia-tests", Guid.NewGuid().ToString("N"));
			CloudValue.ReqPullLocal();
			foreach (Type t in typeof(NUserManager).Assembly.GetTypes())
				if (!t.ContainsGenericParameters)
					foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						if (typeof(CloudValue).IsAssignableFrom(f.FieldType) && f.GetValue(null) is CloudValue v && v.GetType().GetProperty("defaultValue") is PropertyInfo d && d.GetValue(v) is ValueType)
							v.GetType().GetProperty("value").SetValue(v, d.GetValue(v));
			NUserManager.isInitialized.value = false;
			// a new process starts in GameState.None; set past the property, so onGameState is not raised
			typeof(NGameController).GetField("s_eGameState", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, GameState.None);
			// the rewarded videos' cooldown, measured on the frame loop's clock, which the reset starts again
			typeof(ObvaTro.UIButtonRV).GetField("s_iRewardedIndex", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, 0);
			typeof(ObvaTro.UIButtonRV).GetField("s_fFirstRewardedTime", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, 0f);
		}
	}
}
