/*
 * Keeps a static table of user skills loaded from tables/UserSkillTable.json and also indexes the
 * skills by tab number. The static constructor loads the table through the TableBaseId base and
 * groups every row into a per-tab list. Instance properties expose row fields and lazily resolve
 * up to three stat options from NOptionStat.
 */
using System.Collections;
using System.Collections.Generic;

namespace FenbeTia
{
	//-------------------------------------------------
	//Desc : NUserSkill
	//-------------------------------------------------
	public class NUserSkill	: TableBaseId<int, NUserSkill>
	{
		/// <summary>
		/// Each tab's list keeps the order in which Table enumerated the rows.
		/// </summary>
		static Dictionary<int, List<NUserSkill>> s_dicTabSkills = new Dictionary<int, List<NUserSkill>>();

		/// <summary>
		/// Runs before the first use of any static member of NUserSkill. The s_dicTabSkills
		/// initializer runs before this body, so GetTabSkills can be called inside it.
		/// </summary>
		static NUserSkill()
	    {
			LoadTable("tables/UserSkillTable.json", true);

			foreach (var pair in Table)
			{
				int tabNo = pair.Value.tabNo;

				List<NUserSkill> skills = GetTabSkills(tabNo);
				if (skills == null)
				{
					skills = new List<NUserSkill>();
					s_dicTabSkills[tabNo] = skills;
				}

				skills.Add(pair.Value);
			}
		}

		//======================================================================
		// static public method
		//======================================================================
		public static List<NUserSkill> GetTabSkills(int argTabNo)
		{
			// Returns null for a tab with no skills; otherwise it returns the shared list, so a
			// caller that modifies it changes the index.
			List<NUserSkill> skills = null;

			s_dicTabSkills.TryGetValue(argTabNo, out skills);
			return skills;
		}

		//======================================================================
		// Get/Setter
		//======================================================================
		public override int Id { get { return Key; } }
		public int tabNo { get { return this.Tab; } }
		public string icon { get { return this.SkillIcon; } }
		public string description { get { return this.Desc; } }
		public int maxLevel { get { return this.MaxLv; } }
		public List<NOptionStat> optionList 
		{ 
			get
			{
				// The list is built on the first read and then cached. Option ids with no
				// NOptionStat row are skipped, so it holds zero to three entries in slot order.
				if (m_lstOptions == null)
				{
					m_lstOptions = new List<NOptionStat>();
					NOptionStat option;

					option = NOptionStat.GetTableData(this.StatOptionID_1);
					if (option != null) m_lstOptions.Add(option);

					option = NOptionStat.GetTableData(this.StatOptionID_2);
					if (option != null) m_lstOptions.Add(option);

					option = NOptionStat.GetTableData(this.StatOptionID_3);
					if (option != null) m_lstOptions.Add(option);
				}

				return m_lstOptions;
			}
		}

		//======================================================================
		// Public Methods
		//======================================================================
		public static IDictionary<int, NUserSkill> Table 
		{ 
			// Exposes the table held by the base class.
			get { return s_table; }
		}
		public static NUserSkill GetTableData(int argId)
		{
			return GetTableDataInternal(argId);
		}

		//======================================================================
		// Private
		//======================================================================
		private int Key;
		private int Tab;
		private string Desc = string.Empty;
		private string SkillIcon = string.Empty;
		private int MaxLv;
		private int StatOptionID_1;
		private int StatOptionID_2;
		private int StatOptionID_3;
		private List<NOptionStat> m_lstOptions;
	}
}
