using System;

namespace FenbeTia
{
	/// <summary> 유닛 카드 수량정보 </summary>
	[Serializable]
	public struct UnitAmount
	{
		public static readonly UnitAmount empty = new UnitAmount(0, 0);

		int m_iUnitID;
		int m_iAmount;

		public UnitAmount(int argUnitID, int argAmount)
		{
			m_iUnitID = argUnitID;
			m_iAmount = argAmount;
		}

		/// <summary> 유닛 아이디 </summary>
		public int unitID
		{
			get { return m_iUnitID; }
		}

		/// <summary> 수량 </summary>
		public int amount
		{
			get { return m_iAmount; }
		}

		/// <summary> 빈 Amount인지 확인, unitID가 설정되지 않았던가, 수량 0인 상태로 불림. </summary>
		public bool isEmpty
		{
			// An ID or amount of 0 or less counts as empty, so negative amounts behave like empty.
			get { return m_iUnitID <= 0 || m_iAmount <= 0; }
		}
	}

}
