/*
 * Exercises library rules the game builds on: observable user gold and saved prefs surviving a
 * save and restart, the id-keyed unit table loaded from a resource file, a least-recently-used
 * cache, and CSV parsing with banned-word masking in the string localizer. Tests that touch
 * statics (the unit table, the localizer's dictionaries, gold observers) capture the old value
 * first and put it back in a finally block, so later tests in the same process see the state they
 * expect.
 */
using System.IO;
using System.Reflection;
using FenbeTia;
using ObvaTro;
using ObvaTro.CloudOnce;
using ObvaTro.ObservableType;
using UnityEngine;
using Xunit;
using static Host.Scenes;

namespace Tests
{
	/// <summary>The ObvaTro library's rules that the jobs rest on: observables, saved values, tables, caches, texts.</summary>
	public class LibraryTests
	{
		[Fact]
		public void UserGold_TellsObserversOncePerChange_AndIsReadBackAfterSaveAndRestart()
		{
			TestGame.Fresh();
			CloudValue.ReqInitialize();
			CloudValue.ReqPullLocal();   // the saved game's load, as the SDK runs it after sign-in
			// Zeroed before the observer is added, so this reset is not counted in told.
			NUserManager.userGold.Value = 0;
			int told = 0;
			EventEx.On<ObEncDouble> onGold = g => told++;
			NUserManager.userGold.AddObserver(onGold);
			try
			{
				NUserManager.AddMoney(CURRENCY.GOLD, 250);
				NUserManager.userGold.Value = 250;   // an equal value tells nobody
				NUserManager.ApplyPrice(CURRENCY.GOLD, 50);
				// Trace: AddMoney takes gold 0 to 250 (one call), setting 250 again is no change,
				// ApplyPrice takes 250 to 200 (second call), so told is 2.
				Assert.Equal(2, told);
				// PreValue holds the value before the latest change, 250, not the 0 from the
				// start.
				Assert.Equal(250, NUserManager.userGold.PreValue);
				bool effects = !NUserManager.optUseEffects.Value;   // as UIOptions.OnClickEffect flips it
				NUserManager.optUseEffects.Value = effects;

				// Restart on the same save folder: prefs come back from the file.
				PlayerPrefs.Save();
				// Simulates a restart: memory state is dropped and only what was saved to the
				// prefs file remains.
				StandIn.Reset();
				// Zeroed so the 200 read next can only come from the local pull, not from memory.
				NUserManager.userGold.Value = 0;
				CloudValue.ReqPullLocal();
				Assert.Equal(200, NUserManager.GetUserMoney(CURRENCY.GOLD));
				// A fresh PrefsBool with the opposite default still reads effects, which shows the
				// stored value wins over the default.
				Assert.Equal(effects, new PrefsBool("PREFS_OPTION_USE_EFFECTS", !effects).Value);
				NUserManager.optUseEffects.Value = !effects;
			}
			finally { NUserManager.userGold.DelObserver(onGold); }
		}

		[Fact]
		public void UnitTable_LoadsRowsByIdFromAResourceFile_AndABrokenOrMissingFileKeepsTheTableItHad()
		{
			TestGame.Fresh();
			// The table's static field is read by reflection so the finally block can put the
			// shipped table back.
			FieldInfo table = typeof(TableBaseId<int, Unit>).GetField("s_table", BindingFlags.NonPublic | BindingFlags.Static);
			object shipped = Unit.Table;
			string shippedPath = StandIn.ResourcesPath;
			string dir = Path.Combine(Application.persistentDataPath, "Resources");
			Directory.CreateDirectory(Path.Combine(dir, "tables"));
			// Two rows; the second omits UnitObjectType, so only the first has it set.
			File.WriteAllText(Path.Combine(dir, "tables", "Units.json"), "[{\"Id\": 7, \"Name\": \"Knight\", \"UnitObjectType\": \"Hero\"}, {\"Id\": 9, \"Name\": \"Orc\"}]");
			// Truncated JSON that cannot parse.
			File.WriteAllText(Path.Combine(dir, "tables", "Broken.json"), "[{\"Id\": 7,");
			try
			{
				// Resource loads now resolve inside the temporary folder.
				StandIn.ResourcesPath = dir;
				Unit.LoadTable("tables/Units.json");
				Assert.Equal(2, Unit.Table.Count);
				Assert.Equal(UnitObjectType.Hero, Unit.GetTableData(7).UnitObjectType);
				Assert.Equal("Orc", Unit.GetTableData(9).Name);
				// An id with no row gives null rather than throwing.
				Assert.Null(Unit.GetTableData(8));

				Unit.LoadTable("tables/Broken.json");
				Unit.LoadTable("tables/Missing.json");
				// Neither the unparsable nor the absent file replaced the loaded table, so row 9
				// is still there.
				Assert.Equal("Orc", Unit.GetTableData(9).Name);
			}
			finally { StandIn.ResourcesPath = shippedPath; table.SetValue(null, shipped); }
		}

		[Fact]
		public void PreLoaderCache_DropsTheLeastRecentlyUsedAssetPastItsCapacity()
		{
			// As NPreLoader keeps one cache per resource category, sized by the category's CacheCapacity.
			var cache = new LeastRecentlyUsedCache<string, Object>(2);
			var a = new TextAsset("a");
			var c = new TextAsset("c");
			Object hit;
			// Capacity 2: after "a" and "b" the cache is full, and the next new key evicts the
			// least recently used one.
			cache.Set("a", a);
			cache.Set("b", new TextAsset("b"));
			Assert.True(cache.TryGetValue("a", out hit));   // "a" used again: "b" is now the oldest
			cache.Set("c", c);
			Assert.False(cache.TryGetValue("b", out hit));
			Assert.True(cache.TryGetValue("a", out hit) && hit == a);
			Assert.True(cache.TryGetValue("c", out hit) && hit == c);

			cache.Remove("c");   // ClearModelCache drops patched models by name
			Assert.False(cache.TryGetValue("c", out hit));
			// With capacity 0 nothing is kept: a Set is dropped at once.
			var none = new LeastRecentlyUsedCache<string, Object>(0);
			none.Set("a", a);
			Assert.False(none.TryGetValue("a", out hit));
		}

		[Fact]
		public void StringLocalizer_ReadsQuotedCsvCells_FallsBackToTheId_AndMasksBannedWords()
		{
			TestGame.Fresh();
			// The tables are static: the ones loaded before are put back after.
			FieldInfo texts = typeof(StringLocalizer).GetField("s_dicLocalStrings", BindingFlags.NonPublic | BindingFlags.Static);
			FieldInfo banned = typeof(StringLocalizer).GetField("s_lstBannedWords", BindingFlags.NonPublic | BindingFlags.Static);
			// Both old values are taken before the localizer's activation overwrites them.
			object oldTexts = texts.GetValue(null), oldBanned = banned.GetValue(null);
			var go = new GameObject("StringLocalizer");
			go.SetActive(false);
			var localizer = go.AddComponent<StringLocalizer>();
			// This build reads the Simplified Chinese column (StringLocalizer.currentLanguage).
			Set(localizer, "m_textAsset", new TextAsset(
				"KEY_TEXT,TEXT_ENG,TEXT_CHI_CAN\r\n" +
				"TXT_GOLD,Gold,\"Gold, \"\"shiny\"\"\"\r\n" +
				"TXT_TWO,Two,\"line one\nline two\"\r\n" +
				"TXT_ESC,Esc,a\\nb\r\n" +
				"TXT_EMPTY,Empty,\r\n"));
			// One banned word, "Bad", in the column this build reads; row y's cell is empty and
			// must not match everything.
			Set(localizer, "m_textBannedWord", new TextAsset("TEXT_ENG,TEXT_CHI_CAN\nx,Bad\ny,\n"));
			try
			{
				go.SetActive(true);
				// A quoted cell keeps its comma, and each doubled quote inside it becomes one
				// quote.
				Assert.Equal("Gold, \"shiny\"", StringLocalizer.GetLocalizedString("TXT_GOLD"));
				// A real line break inside a quoted cell stays part of the text.
				Assert.Equal("line one\nline two", StringLocalizer.GetLocalizedString("TXT_TWO"));
				// The two characters backslash and n in an unquoted cell become a line break.
				Assert.Equal("a\nb", StringLocalizer.GetLocalizedString("TXT_ESC"));
				// An empty cell falls back to the id, as an unknown id does below.
				Assert.Equal("TXT_EMPTY", StringLocalizer.GetLocalizedString("TXT_EMPTY"));
				Assert.Equal("TXT_NONE", StringLocalizer.GetLocalizedString("TXT_NONE"));

				Assert.True(StringLocalizer.IsContainBannedWord("my Bad name"));
				// Matching ignores case: "BAD" matches "Bad" and is replaced by three asterisks,
				// one per letter.
				Assert.Equal("***man", StringLocalizer.FilterBannedWord("BADman"));
				// Passing here also shows the empty banned cell is not treated as a word.
				Assert.False(StringLocalizer.IsContainBannedWord("Goodman"));
			}
			finally { StandIn.Reset(); texts.SetValue(null, oldTexts); banned.SetValue(null, oldBanned); }
		}
	}
}
