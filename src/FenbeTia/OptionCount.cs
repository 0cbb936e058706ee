/*
 * Immutable pair of an option group ID and a count, as read from the option columns of an
 * equipment row.
 */
namespace FenbeTia
{
	/// <summary>
	/// 장비 옵션 그룹ID와 개수 정보를 가진다.
	/// </summary>
	public struct OptionCount
	{
		public static readonly OptionCount empty = new OptionCount( 0,  0 );
	
		private int 	m_iOptionGroupID;
		private byte 	m_byOptionCount;
		
		public OptionCount( int argGroupID, byte argCount )
		{
			m_iOptionGroupID = argGroupID;
			m_byOptionCount = argCount;
		}
		
		public int groupID
		{
			get { return m_iOptionGroupID; }
		}
		
		public byte count
		{
			get { return m_byOptionCount; }
		}

		/// <summary>
		/// Counts as empty when either part is zero, so group 0 or count 0 both mean no options;
		/// the shared empty value reports true.
		/// </summary>
		public bool isEmpty
		{
			get { if( this.m_iOptionGroupID == 0 || this.m_byOptionCount == 0 ){ return true; }
				return false;
			}
		}
	}
}
