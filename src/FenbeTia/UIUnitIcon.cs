/*
 * UI widget that shows a unit's icon sprite, level and upgrade text, and reports the shown ID on
 * click. SetUnit(UserUnit) resolves the table resource ID and the upgrade level from the unit's
 * card, then fills the same fields the simpler setters fill. Each field is skipped when its
 * component is not assigned.
 */
using UnityEngine;
using UnityEngine.UI;
using ObvaTro;


namespace FenbeTia
{
    public class UIUnitIcon : MonoBehaviour
    {
        [SerializeField]
        private Image m_imgIcon;

        [SerializeField]
        private Text  m_txtLevel;

        [SerializeField]
        private Text  m_txtUpgrade;

        /// <summary>
        /// Format string with one placeholder for the level; when it is empty, the bare number is
        /// shown.
        /// </summary>
        [SerializeField]
        private string m_szLevelFormet = "레벨 {0}";

        private int m_iUnitID;

        private EventEx.Type<int> m_onCallback;


        public Text txtLevel => m_txtLevel;


        public void SetIcon(int argUnitID)
        {
            if(m_imgIcon == null)
                return;

            // The ID used for click callbacks is stored only when an image is assigned.
            m_iUnitID = argUnitID;

            m_imgIcon.sprite = NResourceManager.LoadSprite(ResourceCategoryType.IconUnit, argUnitID.ToString());
        }

        public void SetLevel(int argLevel)
        {
            if(m_txtLevel == null)
                return;

            // Zero or negative levels clear the text instead of showing a number.
            if(argLevel > 0)
            {
                if(string.IsNullOrEmpty(m_szLevelFormet))
                    m_txtLevel.SetLocalizedText(argLevel.ToString());
                else
                    m_txtLevel.SetLocalizedTextFormat(argLevel.ToString(), m_szLevelFormet);
            }
            else
            {
                m_txtLevel.ClearText();
            }
        }

        public void SetUpgrade(int argUpgrade)
        {
            if(m_txtUpgrade == null)
                return;

            // Shows "+3" for 3; zero or less clears the text.
            if(argUpgrade > 0)
            {
                m_txtUpgrade.text = "+" + argUpgrade.ToString();
            }
            else
            {
                m_txtUpgrade.ClearText();
            }
        }

        public void SetUnit(int argUnitID, int argLevel)
        {
            SetIcon(argUnitID);
            SetLevel(argLevel);
        }


        public void SetUnit(UserUnit argUnit)
        {
            if(argUnit == null)
                return;

            int iUnitID = argUnit.unitID;

            // When the table has a row, its resourceID replaces unitID for the icon, and so it is
            // also the ID later passed to the click callback.
            Unit pUnit = Unit.GetTableData(argUnit.unitID);
            if(pUnit != null)
                iUnitID = pUnit.resourceID;


            SetUnit(iUnitID, argUnit.level);


            if(m_txtUpgrade != null)
            {
                int iUpradeLevel = 0;
                // The do/while(false) lets each missing lookup break out with the level still 0,
                // which SetUpgrade turns into cleared text.
                do
                {
                    if(pUnit == null || pUnit.statusData == null)
                        break;

                    var userCard = NSkillManager.GetUserUnitCards(pUnit.statusData.CardtID, false);
                    if(userCard == null)
                        break;

                    iUpradeLevel = userCard.level;

                } while(false);


                SetUpgrade(iUpradeLevel);
            }

        }


        public void SetClickCallback(EventEx.On<int> argOnClick)
        {
            m_onCallback.Set(argOnClick);
        }

        public void OnClickIcon()
        {
            // Passes the last ID stored by SetIcon.
            m_onCallback.Call(m_iUnitID);
        }

    }

}
