/*
 * Packs a category and a data value into one int id and unpacks it again. Categories below 1000
 * use 10000 as the multiplier. Categories from 1000 to 1999 use 10000000 after 1000 is subtracted,
 * and higher ones use 100000000 after 2000 is subtracted. GetCategory and GetData pick the layout
 * from the size of the id, and the Make helpers fix the category for common cases.
 */
using System.Collections.Generic;

namespace FenbeTia
{
	// Eid는 카테고리와 데이터 값으로 구성된다.
	public static class EidHelper
	{
		public enum Category : int
		{
			SummonerCard = 10,
			ChampionCard = 11,
			SpellCard = 12,
			Rune = 13,
			PlayerIcon = 14,
			Unit = 20,
			PhaseLevel = 22,
			UserLevel = 30,
			SummonerCardLevel = 31,
			ChampionCardLevel = 32,
			TierLevel = 33,
			InitUser = 40,
			Achievement = 41,
			Quest = 42,
			ShopProduct = 50,
			CardDonation = 60,
			Campaign = 70,
			CampaignGroup = 72,
			BotUserCardLevel = 75,
			BotNickname = 76,
			SimulatorBattle = 77,
			BotUser = 78,
			BotDeck = 79,
			AiBehaviour = 80,
			AiTrigger = 81,
			Tip = 82,
			Localization = 83,
			TutorialTrigger = 85,
			TutorialText = 86,
			TutorialGuideTipDlg = 87,
			TutorialDeck = 88,
			TutorialPreGameTextSequence = 89,
			Booster = 92,
			Chest = 1001,
		}

		/// <summary>
		/// Example: 420132 is under 10000000, so it gives category 42 (Quest) and data 132;
		/// 10000005 gives 1 + 1000, which is Chest.
		/// </summary>
		public static Category GetCategory(int eid)
		{
			if (eid < 10000000)
			{
				return (Category)(eid / 10000);
			}

			if (eid < 100000000)
			{
				return (Category)(eid / 10000000 + 1000);
			}

			return (Category)(eid / 100000000 + 2000);
		}

		public static int GetData(int eid)
		{
			if (eid < 10000000)
			{
				return eid % 10000;
			}

			if (eid < 100000000)
			{
				return eid % 10000000;
			}

			return eid % 100000000;
		}

		public static int MakeId(Category category, int data)
		{
			int iCategory = (int)category;

			// Data must stay under 10000 here, or it spills into the category digits: category 42
			// with data 10000 reads back as 43.
			if (iCategory < 1000)
			{
				return iCategory * 10000 + data;
			}

			if (iCategory < 2000)
			{
				return (iCategory - 1000) * 10000000 + data;
			}

			return (iCategory - 2000) * 100000000 + data;
		}

		// 비트 플래그 데이터에서 켜진 비트마다 id를 만든다.
		public static List<int> MakeIdsFromFlagData(Category category, byte groupNo, ulong data, int dataPerGroup)
		{
			List<int> ids = new List<int>();

			for (int bit = 0; bit < dataPerGroup; bit++)
			{
				if (((data >> bit) & 1UL) != 0UL)
				{
					// Data values start at 1 within each group: groupNo 2, dataPerGroup 64 and bit
					// 3 give data 132.
					int id = MakeId(category, groupNo * dataPerGroup + bit + 1);
					ids.Add(id);
				}
			}

			return ids;
		}

		public static int MakeUserLevelId(int data)
		{
			return MakeId(Category.UserLevel, data);
		}

		public static int MakeSummonerLevelId(int data)
		{
			return MakeId(Category.SummonerCardLevel, data);
		}

		public static int MakeChampionLevelId(int data)
		{
			return MakeId(Category.ChampionCardLevel, data);
		}

		public static int MakeTierLevelId(int data)
		{
			return MakeId(Category.TierLevel, data);
		}

		public static int MakePhaseLevelId(int data)
		{
			return MakeId(Category.PhaseLevel, data);
		}

		public static int MakeCardDonationId(byte data)
		{
			return MakeId(Category.CardDonation, data);
		}

		public static int GetSpellCardId(int data)
		{
			return MakeId(Category.SpellCard, data);
		}
	}
}
