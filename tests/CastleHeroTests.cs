using System.Collections.Generic;
using System.IO;
using FenbeTia;
using Newtonsoft.Json.Linq;
using static Host.Scenes;
using ObvaTro.CloudOnce;
using Syleto.Obnenor;
using UnityEngine;
using Xunit;

namespace Tests
{
	/// <summary>
	/// Castle and archer upgrade, heroes/towers/captains, unit cards and artifacts, each through the first
	/// commit's button handler on a new account (tables from src/Resources), checked in the saved prefs file.
	/// </summary>
	public class CastleHeroTests
	{
		const int Knight = 200001, Paladin = 200002, Ranger = 200011, Mage = 200021, Card = 40001, Crown = 1001, Horn = 1002;

		/// <summary>A new account as the title scene makes it: SDK sign-in and load, NUserManager, NHeroManager (default hero: the Knight).</summary>
		static void NewAccount()
		{
			TestGame.Fresh();
			ObnenorSDKManager.LogIn();                 // the first call loads the save; later ones are already signed in
			UIUnitSlotItem.ClearSelectedSlot();
			new GameObject("UserManager").AddComponent<NUserManager>();
			Set(new GameObject("HeroManager").AddComponent<NHeroManager>(), "m_defaultHeroes", new[] { Knight });
			StandIn.RunFrames(2);
			Assert.True(NUserManager.isInitialized.value);
		}

		static T Ui<T>() where T : Component
		{
			var go = new GameObject(typeof(T).Name);
			var root = new GameObject("root");
			root.transform.SetParent(go.transform);
			T ui = go.AddComponent<T>();
			if (ui is ObvaTro.UIPopupBase) Set(ui, "m_objRoot", root);
			StandIn.RunFrame();
			return ui;
		}

		static JObject Saved()
		{
			PlayerPrefs.Save();
			return JObject.Parse(File.ReadAllText(Path.Combine(Application.persistentDataPath, "PlayerPrefs.json")));
		}

		static double Gold() { return (double)Saved()["CLOUD_USER_GOLD"]; }

		static T SavedData<T>(string key) where T : class { return CloudData<T>.ToCloudValue((string)Saved()[key], null); }

		static int[] SavedDeck(DECK_TYPE type)
		{
			return SavedData<Dictionary<int, UserDeckGroup>>("CLOUD_USER_DECKS")[1].GetDeck(type, false).members;
		}

		static void ClearStages(int count)
		{
			for (int i = 0; i < count; i++) NUserManager.ClearStage();
		}

		[Fact]
		public void CastleUpgrade_SpendsGold_RaisesLevel_OpensSlotsAndMana()
		{
			NewAccount();
			Assert.Equal(0, (int)NUserManager.towerSlotCount);
			Ui<UICastleStatus>().OnClickUpgradeCastle();

			JObject saved = Saved();
			Assert.Equal(900d, (double)saved["CLOUD_USER_GOLD"]);
			Assert.Equal(2, (int)saved["CLOUD_CASTLE_LEVEL"]);
			Assert.Equal(1, (int)NUserManager.towerSlotCount);
			Assert.Equal(110f, (float)NUserManager.manaMax);
		}

		[Fact]
		public void CastleUpgrade_IsRefusedWithoutEnoughGold()
		{
			NewAccount();
			var ui = Ui<UICastleStatus>();
			for (int i = 0; i < 6; i++) ui.OnClickUpgradeCastle();   // 100+150+200+250+300 spends the 1000; 350 is refused

			Assert.Equal(0d, Gold());
			Assert.Equal(6, (int)Saved()["CLOUD_CASTLE_LEVEL"]);
		}

		[Fact]
		public void ArcherUpgrade_StopsForTheEncryptedArcherTable()
		{
			// The archer's unit id comes from ArcherTable (encrypted, not shipped): no unit, so no price and no upgrade.
			NewAccount();
			Ui<UIArcherStatus>().OnClickUpgradeArcher();

			Assert.Null(NUserManager.archerData);
			Assert.Equal(6, (int)Saved()["CLOUD_ARCHER_LEVEL"]);
			Assert.Equal(1000d, Gold());
		}

		[Fact]
		public void BuyHero_IntoSelectedSlot_AndRefusals()
		{
			NewAccount();
			Ui<UIButtonHero>().OnClick();                // selects the first empty hero slot (1; the Knight holds 0)
			var item = Ui<UIHeroListItem>();
			item.Initialize(Unit.GetTableData(Ranger));
			item.OnClickBuy();

			Assert.Equal(800d, Gold());
			Assert.Contains(Ranger, SavedData<Dictionary<int, UserUnit>>("CLOUD_USER_HEROES").Keys);
			Assert.Equal(new[] { Knight, Ranger }, SavedDeck(DECK_TYPE.HERO)[0..2]);

			// owned group, a class (not a base unit) and a locked stage are all refused
			Assert.Null(NHeroManager.ReqBuyUserUnit(Ranger));
			Assert.Null(NHeroManager.ReqBuyUserUnit(Paladin));
			Assert.Null(NHeroManager.ReqBuyUserUnit(Mage));
			Assert.Equal(800d, Gold());
		}

		[Fact]
		public void BuyHero_WithFullDeck_IsOwnedButNotDeployed()
		{
			NewAccount();                                // castle 1: two hero slots
			Ui<UIButtonHero>().OnClick();
			var item = Ui<UIHeroListItem>();
			item.Initialize(Unit.GetTableData(Ranger));
			item.OnClickBuy();
			Assert.Equal(-1, NHeroManager.GetUserDeckEmptyIndex(DECK_TYPE.HERO));

			ClearStages(4);                              // the Mage opens at stage 5
			Ui<UIButtonHero>().OnClick();                // no empty slot: the selected, filled one
			item.Initialize(Unit.GetTableData(Mage));
			item.OnClickBuy();

			Assert.Contains(Mage, SavedData<Dictionary<int, UserUnit>>("CLOUD_USER_HEROES").Keys);
			Assert.DoesNotContain(Mage, SavedDeck(DECK_TYPE.HERO));
			Assert.Equal(0d, Gold());
		}

		[Fact]
		public void Deck_EquipMovesTheUnit_UnequipEmptiesTheSlot()
		{
			NewAccount();
			var slot = Ui<UIUnitSlotItem>();
			slot.Initialize(DECK_TYPE.HERO, 1);
			slot.OnClick();
			var item = Ui<UIHeroListItem>();
			item.Initialize(NHeroManager.GetUserUnit(Knight));
			item.OnClickEquip();
			Assert.Equal(new[] { 0, Knight }, SavedDeck(DECK_TYPE.HERO)[0..2]);

			item.OnClickUnEquip();
			Assert.DoesNotContain(Knight, SavedDeck(DECK_TYPE.HERO));
		}

		[Fact]
		public void LevelUpHero_NeedsStageProgress_ThenSpendsGold()
		{
			NewAccount();
			var item = Ui<UIHeroListItem>();
			item.Initialize(NHeroManager.GetUserUnit(Knight));
			item.OnClickLevelUp();                       // stage 1: level 1 is not below stage - 1
			Assert.Equal(1000d, Gold());

			ClearStages(2);
			item.OnClickLevelUp();
			Assert.Equal(950d, Gold());
			Assert.Equal(2, SavedData<Dictionary<int, UserUnit>>("CLOUD_USER_HEROES")[Knight].level);
		}

		[Fact]
		public void ClassChange_NeedsClassLevel_ThenMovesTheDeckSlot()
		{
			NewAccount();
			var detail = Ui<UIUnitDetail>();
			var detailClass = Ui<UIUnitDetailClass>();
			Set(detail, "m_uiClassInfo", detailClass);
			detail.Open(Knight);
			detail.OnClickClassInfo();                   // the Knight's class tree
			UIUnitDetail.OpenUnitDetail(Paladin);        // its node (UIUnitDetailClassItem.OnClickItem)
			detailClass.OnClickClassChange();            // level 1 < class level 5
			Assert.NotNull(NHeroManager.GetUserUnit(Knight));

			ClearStages(5);
			for (int i = 0; i < 4; i++) NHeroManager.ReqLevelUpUserUnit(Knight);   // 50+75+100+125
			detailClass.OnClickClassChange();

			var heroes = SavedData<Dictionary<int, UserUnit>>("CLOUD_USER_HEROES");
			Assert.False(heroes.ContainsKey(Knight));
			Assert.Equal(5, heroes[Paladin].level);
			Assert.Equal(Paladin, SavedDeck(DECK_TYPE.HERO)[0]);
			Assert.Equal(150d, Gold());
		}

		[Fact]
		public void UnitCardUpgrade_SpendsCardsAndGold_RefusedWithTooFewCards()
		{
			NewAccount();
			var detail = Ui<UIUnitDetail>();
			detail.Open(Knight);
			NSkillManager.AddUserUnitCard(Card, 1);
			detail.OnClickUpgradeCard();                 // level 1 needs 2 cards
			Assert.Equal(0, SavedData<Dictionary<int, UserUnitCard>>("CLOUD_USER_UNIT_CARD")[Card].level);

			NSkillManager.AddUserUnitCard(Card, 2);
			detail.OnClickUpgradeCard();

			UserUnitCard card = SavedData<Dictionary<int, UserUnitCard>>("CLOUD_USER_UNIT_CARD")[Card];
			Assert.Equal(1, card.level);
			Assert.Equal(1, card.amount);
			Assert.Equal(900d, Gold());
		}

		[Fact]
		public void Artifact_BuyEquipsAndLevelsUp()
		{
			NewAccount();
			var detail = Ui<UIPlayerArtifactDetail>();
			detail.Open(Crown);
			detail.OnClickBuy();
			detail.OnClickLevelUp();

			Assert.Equal(2, SavedData<Dictionary<int, UserArtifact>>("CLOUD_USER_ARTIFACTS")[Crown].level);
			Assert.Equal(Crown, SavedDeck(DECK_TYPE.ARTIFACT)[0]);
			Assert.Equal(200d, Gold());
		}

		[Fact]
		public void Artifact_FullDeckAndMissingGold_AreRefused()
		{
			NewAccount();                                // castle 1: one artifact slot
			var detail = Ui<UIPlayerArtifactDetail>();
			detail.Open(Crown);
			detail.OnClickBuy();
			detail.Open(Horn);
			detail.OnClickBuy();                         // bought, but the deck is full
			detail.OnClickEquip();
			Assert.Equal(new[] { Crown, 0 }, SavedDeck(DECK_TYPE.ARTIFACT)[0..2]);

			detail.Open(Crown);
			detail.OnClickLevelUp();                     // 300 gold needed, 200 left
			Assert.Equal(1, SavedData<Dictionary<int, UserArtifact>>("CLOUD_USER_ARTIFACTS")[Crown].level);
			Assert.Equal(200d, Gold());
		}
	}
}
