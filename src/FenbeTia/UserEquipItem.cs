namespace FenbeTia
{
	using System;
	using System.Collections.Generic;
	using ObvaTro;

	//-----------------------------------------------
	// Description
	// 유저가 보유한 장비 아이템 정보
	//-----------------------------------------------
	[Serializable]
	public class UserEquipItem
	{
		public static EventEx.Type< UserEquipItem > onUpgrade;
		
		private string m_uniqueID = string.Empty;	// 획득했을때 만들어지는 유니크 ID
		private int m_iEquipID;						// 장착 아이템 타입 ID :: EquipItem 테이블 참조
		private int m_iUpgrade;						// 장비 강화 레벨
		private List< int > m_lstOptions = new List< int >();	// 장착 아이템 옵션 타입ID List :: OptionStat 테이블 참조

		public UserEquipItem( string argUniqueID, int argEquipID, List< int > argOptions )
		{
			m_uniqueID = argUniqueID;
			m_iEquipID = argEquipID;
			// New items start at upgrade level 1, not 0.
			m_iUpgrade = 1;
			
			if( argOptions != null )
			{
				// The caller's list is stored by reference, so later changes to it show up in
				// optionIDs.
				m_lstOptions = argOptions;
			}
		}

		public string uniqueID { get{ return m_uniqueID; } }
		public int equipID { get{ return m_iEquipID; } }
		public int upgrade { get{ return m_iUpgrade; } }
		public List<int> optionIDs { get{ return m_lstOptions; } }

		//-----------------------------------------------
		// 레벨업 
		//-----------------------------------------------
		public void Upgrade()
		{
			// The level is raised before the event fires, so handlers see the new value. Nothing
			// here checks it against the item's maxLevel.
			m_iUpgrade++;
			onUpgrade.Call( this );
		}
	}
}
