/*
 * Formats large numbers with a unit suffix such as K, M or 만. A TextFormat holds an ascending unit
 * table, a decimal precision and a rounding mode, and ToString divides the value by the largest
 * unit it reaches before adding thousands separators.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ObvaTro
{
    public class TextFormat
    {
        public struct Unit
        {
            public Unit(double argSize, string argText) : this()
            {
                size = argSize;
                text = argText;
            }

            public double size { get; private set; }
            public string text { get; private set; }
        }

        /// <summary>
        /// Tables must be sorted by ascending size, because ToString scans them from the end and
        /// stops at the first unit that is not above the value.
        /// </summary>
        public static readonly Unit[] englishShortUnits
            = new Unit[]
            {
                new Unit(1000, "K"),
                new Unit(1000000, "M"),
                new Unit(1000000000, "B"),
                new Unit(1000000000000, "Trillion"),
                new Unit(1000000000000000, "Quadrillion")
            };

        public static readonly Unit[] englishUnits
            = new Unit[]
            {
                new Unit(1000000, "M"),
                new Unit(1000000000000, "Trillion")
            };

        public static readonly Unit[] koreanUnits
            = new Unit[]
            {
                new Unit(10000, "만"),
                new Unit(100000000, "억"),
                new Unit(1000000000000, "조"),
                new Unit(10000000000000000, "경")
            };

        public static readonly TextFormat English = new TextFormat(englishUnits, 2);
        public static readonly TextFormat EnglishShort = new TextFormat(englishShortUnits, 2);
        public static readonly TextFormat EnglishNoFloat = new TextFormat(englishUnits, 0);
        public static readonly TextFormat Korean = new TextFormat(koreanUnits);

        private Unit[] m_arrUnits = new Unit[0];
        private int m_iPrecision = 2;
        private bool m_bCeil;

        public TextFormat(Unit[] argUnits, int argPrecision = 1, bool argIsCeil = false)
        {
            m_arrUnits = argUnits;
            m_iPrecision = argPrecision;
            m_bCeil = argIsCeil;
        }

        public string ToString(double argValue)
        {
            float fDigit = Mathf.Pow(10, m_iPrecision);

            double dbDivider = 1;
            string szUnitName = string.Empty;
            IEnumerator<Unit> itrUnit = m_arrUnits.GetReverseEnumerator();
            while (itrUnit.MoveNext())
            {
                // Values below the smallest unit, including negatives, leave the divider at 1 and
                // are printed without a suffix.
                if (argValue >= itrUnit.Current.size)
                {
                    dbDivider = itrUnit.Current.size;
                    szUnitName = itrUnit.Current.text;
                    break;
                }
            }

            if (dbDivider == 1)
            {
                return ToStringWithComma(argValue, m_iPrecision);
            }

            // Scaling by 10^precision before Floor or Ceiling cuts the value to that precision:
            // English with 1,234,567 gives 123.4567, which floors to 123, divides back to 1.23 and
            // prints as 1.23M.
            double dbTemp = argValue * fDigit / dbDivider;
            dbTemp = m_bCeil ? System.Math.Ceiling(dbTemp) / fDigit : System.Math.Floor(dbTemp) / fDigit;

            return ToStringWithComma(dbTemp, m_iPrecision) + szUnitName;
        }

        public static string ToStringWithComma(double argValue, int argPrecision)
        {
            // Whole numbers and zero precision print with group separators and no decimals;
            // otherwise trailing zeros and a bare decimal point are trimmed, so 1.50 becomes 1.5.
            // Separators follow the current culture.
            if (argValue == System.Math.Floor(argValue) || argPrecision == 0)
            {
                return argValue.ToString("n0");
            }

            return argValue.ToString("n" + argPrecision.ToString())
                .TrimEnd(new char[] { '0' })
                .TrimEnd('.');
        }
    }
}
