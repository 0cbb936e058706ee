/*
 * Converts mail attachments into currency amounts. GetCurrencyAmount maps an attachment's key
 * string to a CURRENCY and parses its value as a double. GetCurrencyAmounts collects the non-empty
 * results for a whole mail. The ProcessAttachment override passes one attachment's amount to
 * NUserManager.AddMoney, tagged with a mail reason string.
 */
using System.Collections.Generic;
using ObvaTro;

namespace FenbeTia
{
    public class NMailManager : FirebaseCloudMailBox
    {
        /// <summary>
        /// Keys are matched exactly, so "gold" does not match "GOLD". A null attachment, an unknown
        /// key or an unparsable value all give CurrencyAmount.empty. For example, key "GEM" with
        /// value "150" gives 150 GEM, while "GEM" with "abc" gives empty.
        /// </summary>
        public static CurrencyAmount GetCurrencyAmount(IAttachment argAttachment)
        {
            CURRENCY curCurrency = CURRENCY.NONE;
            double dbyAmount = 0;

            if (argAttachment != null)
            {
                if (argAttachment.key == "GOLD")
                {
                    curCurrency = CURRENCY.GOLD;
                }
                else if (argAttachment.key == "GEM")
                {
                    curCurrency = CURRENCY.GEM;
                }
                else if (argAttachment.key == "PLAYER_EXP")
                {
                    curCurrency = CURRENCY.PLAYER_EXP;
                }
                else if (argAttachment.key == "SKILL_POINT")
                {
                    curCurrency = CURRENCY.SKILL_POINT;
                }
                else if (argAttachment.key == "ITEM_CHEST")
                {
                    curCurrency = CURRENCY.ITEM_CHEST;
                }
                else if (argAttachment.key == "AUTO_PLAY")
                {
                    curCurrency = CURRENCY.AUTO_PLAY;
                }
                else if (argAttachment.key == "SPEED_UP")
                {
                    curCurrency = CURRENCY.SPEED_UP;
                }
                else if (argAttachment.key == "ITEM_UPGRADE_STONE")
                {
                    curCurrency = CURRENCY.ITEM_UPGRADE_STONE;
                }
                else if (argAttachment.key == "RAID_KEY")
                {
                    curCurrency = CURRENCY.RAID_KEY;
                }
                else if (argAttachment.key == "MEDAL")
                {
                    curCurrency = CURRENCY.MEDAL;
                }

                // Parsing is tried only after a currency is recognized, so an unknown key never
                // parses its value.
                if (curCurrency != CURRENCY.NONE
                    && double.TryParse(argAttachment.value, out dbyAmount))
                {
                    return new CurrencyAmount(curCurrency, dbyAmount);
                }
            }

            return CurrencyAmount.empty;
        }

        /// <summary>
        /// Returns null only for a null mail. A mail with no attachments, or none recognized, gives
        /// an empty array instead.
        /// </summary>
        public static CurrencyAmount[] GetCurrencyAmounts(FirebaseMailData argMailData)
        {
            if(argMailData == null)
            {
                return null;
            }

            List<CurrencyAmount> lstAmounts = new List<CurrencyAmount>();
            if(argMailData.attachments != null)
            {
                foreach(IAttachment data in argMailData.attachments)
                {
                    CurrencyAmount amount = GetCurrencyAmount(data);
                    // Unrecognized or unparsable attachments are dropped, so the array can be
                    // shorter than the attachment list.
                    if(amount.isEmpty)
                    {
                        continue;
                    }

                    lstAmounts.Add(amount);
                }
            }

            return lstAmounts.ToArray();
        }

        protected override void ProcessAttachment(IAttachment newAttachment)
        {
            if(newAttachment == null)
            {
                return;
            }

            // An unrecognized attachment reaches AddMoney as CurrencyAmount.empty rather than
            // being skipped here.
            CurrencyAmount amount = GetCurrencyAmount(newAttachment);
            NUserManager.AddMoney(amount, "우편");
        }
    }
}
