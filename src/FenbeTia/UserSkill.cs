/*
 * Tracks one skill's ID and a level that starts at zero; LevelUp adds one and then passes the
 * skill to the static onLevelUp hook, and Reset sets the level back to zero.
 */
using System;
using ObvaTro;
using static ObvaTro.EventEx;
using DG.Tweening;
using Newtonsoft.Json;

namespace FenbeTia
{
	[Serializable]
	public class UserSkill
	{
        public static Type<UserSkill> onLevelUp;

        private int m_iSkillID;
		private int m_iLevel;

		public UserSkill(int argSkillID)
		{
			m_iSkillID = argSkillID;
			m_iLevel = 0;
		}

		public int skillID
		{
			get { return m_iSkillID; }
		}
		public int level
		{
			get { return m_iLevel; }
		}
		public void Reset()
		{
			m_iLevel = 0;
		}

		public void LevelUp()
		{
			m_iLevel += 1;
            onLevelUp.Call(this);
		}
	}
}
