/*
 * Holds a country name and code, either parsed from a "Name@Code" string or given separately, with
 * surrounding spaces trimmed.
 */
using System;
using System.Linq;

namespace melleVan.Wizzard
{
    public class CountryPair
    {
        public CountryPair(string pair)
        {
            //pair eg.: Germany@DE
            if(pair.Contains("@"))
            {
                // Without '@' both values stay empty; with more than one, only the first two parts
                // are used, e.g. "A@B@C" gives A and B.
                string[] strArray = pair.Split(new char[] { '@' });
                m_countryName = strArray[0].Trim();
                m_countryCode = strArray[1].Trim();
            }
        }

        public CountryPair(string CountryName, string CountryCode)
        {
            // A null argument throws NullReferenceException from Trim.
            m_countryName = CountryName.Trim();
            m_countryCode = CountryCode.Trim();
        }

        public string GetCountryName
        {
            get { return m_countryName; }
        }

        public string GetCountryCode
        {
            get { return m_countryCode; }
        }

        private string m_countryName = string.Empty;
        private string m_countryCode = string.Empty;

    }
}
