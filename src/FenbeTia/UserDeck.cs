/*
 * Holds one deck as a fixed-length array of unit IDs, where 0 marks an empty slot, and raises
 * onChanged after edits made through the public setters. Writes go through SetMemberInternal,
 * which rejects out-of-range indices and skips unchanged values. The private variants let
 * SetMember and SwapMember make several edits before sending one notification. The extensions add
 * null-tolerant lookups tied to the hero manager's selected deck and the user's slot count.
 */
using System;
using ObvaTro;

namespace FenbeTia
{
	/// <summary>
	/// ユーザー・デッキ・データ
	/// </summary>
	[Serializable]
	public class UserDeck
	{
		/// <summary>
		/// ユーザーデッキが変更された時のイベント
		/// </summary>
		public static EventEx.Type<UserDeck> onChanged;

		/// <summary>
		/// 英雄デッキの最大数
		/// </summary>
		public const int MAX_HEROES = 15;
		/// <summary>
		/// 守星デッキの最大数
		/// </summary>
		public const int MAX_TOWERS = 10;
		/// <summary>
		/// 隊長デッキの最大数
		/// </summary>
		public const int MAX_CAPTAIN = 5;
		/// <summary>
		/// 城壁デッキの最大数
		/// </summary>
		public const int MAX_BUILDING = 10;
		/// <summary>
		/// 祭壇デッキの最大数
		/// </summary>
		public const int MAX_ALTAR = 5;
		/// <summary>
		/// 城内デッキの最大数
		/// </summary>
		public const int MAX_ARTIFACT = 10;

		/// <summary>
		/// デッキのタイプ
		/// </summary>
		private DECK_TYPE m_eType = DECK_TYPE.NONE;
		public DECK_TYPE type{
			get { return m_eType; }
		}


		/// <summary>
		/// デッキの番号
		/// </summary>
		public int ID{
			get { return m_iDeckID; }
		}
		private int m_iDeckID;

		/// <summary>
		/// デッキのメンバーの配列
		/// </summary>
		public int[] members{
			get { return m_arrMembers; }
		}
		/// <summary>
		/// The constructor fixes the length; no method resizes the array.
		/// </summary>
		private int[] m_arrMembers = new int[0];

		/// <summary>
		/// Counts the slots that hold a positive ID.
		/// </summary>
		public int memberCount{ get {
				int count = 0;
				for(int i=0; i<m_arrMembers.Length; i++ ){
					if( m_arrMembers[ i ] > 0 ) count ++;
				}
				return count;
			}
		}

		/// <summary>
		/// インデックスを指定して、インデックスの場所にいるキャラを取得する
		/// </summary>
		/// <returns>The member.</returns>
		/// <param name="argIndex">Arg index.</param>
		public int GetMember( int argIndex ){
			return m_arrMembers.SafeGetAt( argIndex , 0 );
		}
		/// <summary>
		/// キャラクターIDを指定して、デッキ内のインデックスを探す
		/// </summary>
		/// <returns>デッキのインデックス</returns>
		/// <param name="argUnitID">ユーザーキャラID</param>
		public int GetMemberIndex( int argUnitID ){
			// Returns the first slot holding the ID. Passing 0 finds the first empty slot.
			for( int i=0; i<m_arrMembers.Length; i++ ){
				if(m_arrMembers[ i ] == argUnitID ) return i;
			}
			return -1;
		}

		/// <summary>
		/// インデックスを指定して、デッキにキャラをセットする。
		/// </summary>
		/// <param name="argIndex">Arg index.</param>
		/// <param name="argUnitID">Arg unit I.</param>
		public bool SetMember( int argIndex, int argUnitID ){
			// Read before the write, so a unit already in the deck moves rather than being
			// duplicated: with [7, 0, 3], SetMember(1, 3) gives [7, 3, 0].
			int oldindex = GetMemberIndex(argUnitID);
			if( SetMemberInternal(argIndex, argUnitID) == true ){
				// 移動した場合は移動前はスロットを空にする
				if( oldindex >= 0 && oldindex != argIndex ) DelMemberInternal(oldindex);
				onChanged.Call( this );
				return true;
			}
			return false;
		}
		/// <summary>
		/// デッキに新しいメンバー達をセットする
		/// </summary>
		/// <param name="argMembers">デッキメンバー達を入れたArray</param>
		public bool SetMembers( int[] argMembers ){
			bool isDirty = false;
			// Only the existing length is written: missing entries count as 0 and extra entries
			// are ignored. onChanged fires at most once.
			for( int i = 0, max = m_arrMembers.Length; i < max; ++i ){
				int tmpUserUnitID = argMembers.SafeGetAt( i, 0 );
				if( m_arrMembers[ i ] != tmpUserUnitID ){
					m_arrMembers[ i ] = tmpUserUnitID;
					isDirty = true;
				}
			}
			if( isDirty ) onChanged.Call( this );
			return isDirty;
		}
		private bool SetMemberInternal( int argIndex, int argUnitID ){
			// Out-of-range indices and writes of the same value return false, so callers do not
			// fire onChanged for them.
			if( argIndex < 0 || argIndex >= m_arrMembers.Length ){
				return false;
			}
			if( m_arrMembers[ argIndex ] == argUnitID ){
				// 同じ場合はスルー
				return false;
			}
			m_arrMembers[ argIndex ] = argUnitID;
			return true;
		}

		/// <summary>
		/// インデックスを指定して、キャラをデッキから削除する
		/// </summary>
		/// <param name="argIndex">Arg index.</param>
		public bool DelMember( int argIndex ){
			if( DelMemberInternal( argIndex ) == true ){
				onChanged.Call( this );
				return true;
			}
			return false;
		}
		private bool DelMemberInternal( int argIndex ){
			return SetMemberInternal( argIndex, 0 );
		}
		/// <summary>
		/// ２体のユーザーキャラを入れ替える。
		/// ユーザーキャラが空だった場合は削除
		/// </summary>
		/// <returns><c>true</c>, if member was swapped, <c>false</c> otherwise.</returns>
		/// <param name="argUnitNew">入ってくるキャラ</param>
		/// <param name="argUnitOld">出ていくキャラ。argUnitNewが空だったり０だったらこちらが消える</param>
		public bool SwapMember( int argUnitNew, int argUnitOld ){
			// When both units are in the deck, their slots are exchanged: [5, 8, 0] with
			// SwapMember(5, 8) gives [8, 5, 0]. When only the outgoing unit is present, its slot
			// is cleared and then takes the incoming unit: SwapMember(9, 8) gives [5, 9, 0].
			if( argUnitNew == argUnitOld ) return false;

			bool isSwaped = false;
			int indexNew = GetMemberIndex( argUnitNew );
			int indexOld = GetMemberIndex( argUnitOld );
			if(indexNew < 0){
				isSwaped |= DelMemberInternal( indexOld );
			}else{
				isSwaped |= SetMemberInternal( indexNew, argUnitOld );
			}
			if(indexOld < 0){
				isSwaped |= DelMemberInternal( indexNew );
			}else{
				isSwaped |= SetMemberInternal( indexOld, argUnitNew );
			}
			// Fires onChanged and returns true whenever the two IDs differ, whether or not any
			// slot changed.
			onChanged.Call( this );
			return true;
		}

		/// <summary>
		/// 指定したユーザーキャラがメンバーに居るかどうかを調べる
		/// </summary>
		/// <returns><c>true</c> if this instance is member the specified argDeckMemberID; otherwise, <c>false</c>.</returns>
		/// <param name="argUnitID">Arg deck member I.</param>
		public bool IsMember( int argUnitID ){
			// IDs of 0 or below are never members.
			if(argUnitID <= 0) return false;

			for( int m = 0; m < m_arrMembers.Length; ++m ){
				if( m_arrMembers[ m ] == 0 ) continue;
				if( m_arrMembers[ m ] == argUnitID )return true;
			}
			return false;
		}
		/// <summary>
		/// 空のスロットのインデックスを返す
		/// </summary>
		/// <value>The index of the empty.</value>
		public int emptyIndex{get{
				for( int i=0; i<m_arrMembers.Length; i++ ){
					if(m_arrMembers[ i ] == 0 ) return i;
				}
				return -1;
			}}

		public UserDeck( int argDeckID, DECK_TYPE argType, int argMemberCount ){
			m_eType = argType;
			m_iDeckID = argDeckID;
			int tmpMax = argMemberCount;
			// A count below 1 takes the per-type maximum; a type without a case keeps the count as
			// given.
			if(tmpMax < 1){
				switch( argType ){
				case DECK_TYPE.HERO: tmpMax = MAX_HEROES; break;
				case DECK_TYPE.TOWER: tmpMax = MAX_TOWERS; break;
				case DECK_TYPE.CAPTAIN: tmpMax = MAX_CAPTAIN; break;
				case DECK_TYPE.BUILDING: tmpMax = MAX_BUILDING; break;
				case DECK_TYPE.ALTAR: tmpMax = MAX_ALTAR; break;
				case DECK_TYPE.ARTIFACT: tmpMax = MAX_ARTIFACT; break;
				}
			}
			m_arrMembers = new int[tmpMax];
		}
		public override string ToString()
		{
			string memberString = string.Empty;
			if( members != null )
			{
				for( int m = 0, max = members.Length; m < max; ++m )
				{
					memberString = memberString.Attach( members[ m ].ToString() , ", " );
				}
			}
			return string.Format("UserDeck(ID = {0}, {1}) [{2}]", this.ID, this.type, memberString );
		}
	}

	public static class UserDeckExtensions
	{
		public static FenbeTia.UserUnit GetUserUnit( this FenbeTia.UserDeck source, int argIndex )
		{
			if( source == null ) 
			{
				return null;
			}
			return FenbeTia.NHeroManager.GetUserUnit( source.GetMember( argIndex ) );
		}

		public static bool IsSelectedDeck( this FenbeTia.UserDeck source )
		{
			if( source == null )
			{
				return false;
			}

			// A deck counts as selected when its ID equals the hero manager's selected deck
			// number.
			if( source.ID != ( int )NHeroManager.selectedDeckNo ) return false;
			return true;
		}

		/// <summary>
		/// Reports the first empty slot only if it lies below the user's slot count. With 15 slots,
		/// a slot count of 5 and the first empty slot at index 7, it returns -1, because slots 0 to
		/// 4 are full. Without a slot count, the raw index is returned.
		/// </summary>
		public static int GetEmptyIndex( this UserDeck source )
		{
			if( source == null ) return -1;

			int emptyIndex = source.emptyIndex;
			var slotCount = NUserManager.GetSlotCount( source.type, false );

			if( slotCount == null ) return emptyIndex;
			if( emptyIndex >= 0 && emptyIndex < slotCount ) return emptyIndex;
			else return -1;
		}
	}
}
