/*
 * Keeps three lists of integer unit IDs for a battle dungeon deck, one each for hero, tower and
 * captain slots, and answers lookups over them. GetDeckUnits picks the list for a deck type.
 * GetDeckUserUnits maps each of its entries through NHeroManager.GetUserUnitGroup to a unitID
 * array of the same length. IsDeployed checks membership across all three lists.
 */
namespace FenbeTia
{
	using System.Collections.Generic;
	using ObvaTro;

	//-----------------------------------------------
	// 배틀 던전에서 사용할 유닛들의 유저 ID 리스트 관리를 보조하기 위한 객체
	//-----------------------------------------------
	[System.Serializable]
	public class DungeonDeck : object
	{
		private List<int> m_lstHeroes = new List<int>();
		private List<int> m_lstTowers = new List<int>();
		private List<int> m_lstCaptains = new List<int>();

		public DungeonDeck() : base() { }


		/// <summary>
		/// Returns the stored list itself, so callers that add or remove entries change the deck;
		/// any deck type other than the three listed yields null.
		/// </summary>
		public List<int> GetDeckUnits( DECK_TYPE argDeckType )
		{
			switch( argDeckType )
			{
				case DECK_TYPE.HERO:	return m_lstHeroes;
				case DECK_TYPE.TOWER:	return m_lstTowers;
				case DECK_TYPE.CAPTAIN:	return m_lstCaptains;
			}

			return null;
		}
		//-----------------------------------------------
		// Functions
		//-----------------------------------------------
		public int[] GetDeckUserUnits( DECK_TYPE argDeckType )
		{
			List<int> lstGroup = GetDeckUnits( argDeckType );
			if( lstGroup == null )
				return null;

			int[] arrUserIDs = new int[ lstGroup.Count ];
			for( int i = 0, iCount = lstGroup.Count; i < iCount; i++ )
			{
				// An entry with no matching UserUnit stays 0, so the array keeps one slot per list
				// entry in list order; a list of three with an unknown middle ID gives [a, 0, c].
				int iUnitID = 0;
				
				UserUnit user = NHeroManager.GetUserUnitGroup( lstGroup[ i ] );
				if( user != null )
				{
					iUnitID = user.unitID;
				}
				
				arrUserIDs[ i ] = iUnitID;
			}

			return arrUserIDs;
		}

		// 배치된 상태인지 체크 
		public bool IsDeployed( int argUnitID )
		{
			// A unit counts as deployed if it is in any of the three lists; the checks run in
			// hero, tower, captain order and stop at the first hit.
			if( m_lstHeroes.SafeContains( argUnitID ) == true ){	return true;}
			if( m_lstTowers.SafeContains( argUnitID ) == true ){	return true;}
			if( m_lstCaptains.SafeContains( argUnitID ) == true ){	return true;}
			return false;
		}
	}
}
