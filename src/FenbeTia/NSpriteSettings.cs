/*
 * Supplies sprites and colors from a Unity settings asset, created through the asset menu, and
 * looks them up by currency, equipment grade, equipment type and rank. Every static getter goes
 * through `data`, which loads the "SpriteSettings" asset on first use and then reuses the cached
 * s_settings. The array getters cast the enum to int and use that as the index into the matching
 * array, via SafeGetAt. Currency icons come from two Currency sets, small and big, and each set
 * picks its sprite with a switch on the currency.
 */
using System;
using ObvaTro;
using UnityEngine;

namespace FenbeTia
{
	[CreateAssetMenu ( fileName = "SpriteSettings", menuName = "FenbeTia/SpriteSettings" )]
	public class NSpriteSettings : TemplateSettings<NSpriteSettings>
	{
		[Serializable]
		public class Currency
		{
			[SerializeField]
			Sprite	m_gold;
			[SerializeField]
			Sprite	m_medal;
			[SerializeField]
			Sprite	m_playerExp;
			[SerializeField]
			Sprite	m_skillPoint;
			[SerializeField]
			Sprite	m_itemChest;
			[SerializeField]
			Sprite	m_itemUpgradeStone;
			[SerializeField]
			Sprite	m_cash;
			[SerializeField]
			Sprite	m_speedUp;
			[SerializeField]
			Sprite	m_autoPlay;
			[SerializeField]
			Sprite	m_raidKey;
			[SerializeField]
			Sprite	m_gem;

			/// <summary>
			/// Maps each listed CURRENCY value to its own field; any value not named in the switch
			/// falls through and yields null, so callers must allow a missing icon.
			/// </summary>
			public Sprite GetIconSprite ( CURRENCY argCurrency )
			{
				switch ( argCurrency )
				{
				case CURRENCY.GOLD				: return m_gold;
				case CURRENCY.MEDAL				: return m_medal;
				case CURRENCY.PLAYER_EXP		: return m_playerExp;
				case CURRENCY.SKILL_POINT		: return m_skillPoint;
				case CURRENCY.ITEM_CHEST		: return m_itemChest;
				case CURRENCY.SPEED_UP			: return m_speedUp;
				case CURRENCY.AUTO_PLAY			: return m_autoPlay;
				case CURRENCY.ITEM_UPGRADE_STONE: return m_itemUpgradeStone;
				case CURRENCY.RAID_KEY			: return m_raidKey;
				case CURRENCY.GEM				: return m_gem;
				case CURRENCY.CASH				: return m_cash;
				}

				return null;
			}
		}

		public NSpriteSettings ( ) : base() {}

		[SerializeField]
		Sprite[]	m_equipGradeBorders;
		[SerializeField]
		Sprite[]	m_equipGradechestIcons;
		[SerializeField]
		Sprite[]	m_equipTypeBGs;
		[SerializeField]
		Sprite[]	m_equipTypes;
		[SerializeField]
		Sprite[]	m_rankIcons;
		/// <summary>
		/// Indexed by EQUIP_GRADE cast to int. A newly created asset starts with these six entries:
		/// white for 0, black for 1 and 2, blue for 3 and 4, red for 5. Values saved in the asset
		/// replace them when it loads.
		/// </summary>
		[SerializeField]
		Color[]		m_equipGradeBorderColors = new Color[]
		{
			Color.white,
			new Color(0.0f, 0.0f, 0.0f),
			new Color(0.0f, 0.0f, 0.0f),
			new Color(0.0f, 0.0f, 1.0f),
			new Color(0.0f, 0.0f, 1.0f),
			new Color(1.0f, 0.0f, 0.0f)
		};

		/// <summary>
		/// Two independent icon sets for the same currencies; GetIcon reads the small set and
		/// GetBigIcon reads the big set.
		/// </summary>
		[SerializeField]
		Currency	m_currencyIcon = new Currency();
		[SerializeField]
		Currency	m_currencyBigIcon = new Currency();

		public Currency currencyIcon { get { return m_currencyIcon; } }
		public Currency currencyBigIcon { get { return m_currencyBigIcon; } }

        public static Sprite GetIcon(CURRENCY argCurrency)
        {
	        return data.currencyIcon.GetIconSprite(argCurrency);
        }

		public static Sprite GetBigIcon(CURRENCY argCurrency)
		{
			return data.currencyBigIcon.GetIconSprite(argCurrency);
		}

		public static Sprite GetGradeBorder( EQUIP_GRADE argGrade )
		{
			return data.m_equipGradeBorders.SafeGetAt((int)argGrade);
		}

		public static Sprite GetGradeChestIcon( EQUIP_GRADE argGrade )
		{
			return data.m_equipGradechestIcons.SafeGetAt(argGrade);
		}

		public static Color GetGradeBorderColor( EQUIP_GRADE argGrade )
		{
			return data.m_equipGradeBorderColors.SafeGetAt((int)argGrade);
		}

        public static Sprite GetEquipTypeBg(EQUIP_TYPE argEquipType)
        {
	        return data.m_equipTypeBGs.SafeGetAt((int)argEquipType);
        }

        public static Sprite GetEquipType(EQUIP_TYPE argEquipType)
        {
	        return data.m_equipTypes.SafeGetAt((int)argEquipType);
        }

		public static Sprite GetRankIcons( RANK_TYPE argRankType )
		{
			return data.m_rankIcons.SafeGetAt((int)argRankType);
		}

		/// <summary>
		/// Hides the base `data` so the lookup loads this asset by name. The load runs again on any
		/// access while s_settings is still null.
		/// </summary>
		new public static NSpriteSettings data
		{
			get
			{
				if ( s_settings == null )
				{
					LoadSettings ( "SpriteSettings" );
				}

				return s_settings;
			}
		}
	}
}
