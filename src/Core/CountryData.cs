/*
 * Supplies three lazily built lookup tables. Countries and US states are keyed by two-letter code
 * with the full name as value, while Canadian provinces and territories are keyed by full name
 * with the code as value. Each public property fills its backing dictionary on first read and then
 * returns that same shared instance. GetStateAbrev and GetCountryAbrev search the code-keyed
 * tables in reverse, from a full name to its code. Every table is a SortedDictionary, so
 * enumeration follows key order rather than the order in which entries are added.
 */
using System.Collections.Generic;

namespace melleVan.Core
{
	public static class CountryData
	{
		/// <summary>
		/// Country table of 230 entries, from code to name, for example "DE" to "Germany". Every
		/// caller receives the same mutable dictionary, so an entry added or removed through it is
		/// seen by all later readers.
		/// </summary>
		public static SortedDictionary<string, string> Countries
		{
			get
			{
				// The fill runs only while the table is empty. If a caller clears the dictionary,
				// the next read refills it from FillCountries instead of returning it empty.
				if (m_countries.Count == 0)
					FillCountries();

				return m_countries;
			}
		}

		/// <summary>
		/// US table of 51 entries, the 50 states plus "DC", keyed by code, for example "TX" to
		/// "Texas".
		/// </summary>
		public static SortedDictionary<string, string> USStates
		{
			get
			{
				// Same empty-check lazy fill as Countries.
				if (m_USStates.Count == 0)
					FillStates();

				return m_USStates;
			}
		}

		/// <summary>
		/// Canadian table of 13 entries with the opposite layout: the full name is the key and the
		/// code is the value, for example "Ontario" to "ON". Enumeration is therefore alphabetical
		/// by name, and neither reverse-lookup method reads this table.
		/// </summary>
		public static SortedDictionary<string, string> CanadaStates
		{
			get
			{
				if (m_CanadaStates.Count == 0)
					FillCanadaStates();

				return m_CanadaStates;
			}
		}

		/// <summary>
		/// Called only while m_CanadaStates is empty. Add throws ArgumentException on a duplicate
		/// key, so running it on a filled table would fail at the first entry.
		/// </summary>
		private static void FillCanadaStates()
		{
			// Entries are added in name order except Nunavut, which comes last. The sorted keys
			// still place Nunavut between Nova Scotia and Ontario when enumerating.
			m_CanadaStates.Add("Alberta", "AB");
			m_CanadaStates.Add("British Columbia", "BC");
			m_CanadaStates.Add("Manitoba", "MB");
			m_CanadaStates.Add("New Brunswick", "NB");
			m_CanadaStates.Add("Newfoundland and Labrador", "NL");
			m_CanadaStates.Add("Northwest Territory", "NT");
			m_CanadaStates.Add("Nova Scotia", "NS");
			m_CanadaStates.Add("Ontario", "ON");
			m_CanadaStates.Add("Prince Edward Island", "PE");
			m_CanadaStates.Add("Quebec", "QC");
			m_CanadaStates.Add("Saskatchewan", "SK");
			m_CanadaStates.Add("Yukon Territory", "YT");
			m_CanadaStates.Add("Nunavut", "NU");
		}

		/// <summary>
		/// Maps a full US state name to its code by a linear search of the values, for example
		/// "Texas" returns "TX". Matching uses string ==, which is ordinal and case-sensitive, so
		/// "texas" finds nothing. An unmatched or null name returns string.Empty. Reading USStates
		/// here fills the table if it is still empty.
		/// </summary>
		public static string GetStateAbrev(string state)
		{
			// Enumeration walks the table in key order, so the cost depends on where the code
			// sorts, up to 51 comparisons for "WY".
			foreach(KeyValuePair<string, string> pair in USStates)
			{
				if (pair.Value == state)
					return pair.Key;
			}
			// Returns string.Empty rather than null for no match, so callers test for an empty
			// result.
			return string.Empty;
		}
		/// <summary>
		/// Same reverse search over Countries, for example "Germany" returns "DE". Each call scans
		/// up to 230 entries in code order, and the first equal name ends the search.
		/// </summary>
		public static string GetCountryAbrev(string country)
		{
			foreach (KeyValuePair<string, string> pair in Countries)
			{
				if (pair.Value == country)
					return pair.Key;
			}
			// Returns string.Empty rather than null for no match.
			return string.Empty;
		}

		/// <summary>
		/// The codes are unique, so each Add succeeds on an empty table. Entries are listed by
		/// name, but the dictionary stores them by code, so "AK" enumerates before "AL".
		/// </summary>
		private static void FillStates()
		{
			m_USStates.Add("AL", "Alabama");
			m_USStates.Add("AK", "Alaska");
			m_USStates.Add("AZ", "Arizona");
			m_USStates.Add("AR", "Arkansas");
			m_USStates.Add("CA", "California");
			m_USStates.Add("CO", "Colorado");
			m_USStates.Add("CT", "Connecticut");
			m_USStates.Add("DE", "Delaware");
			m_USStates.Add("DC", "District of Columbia");
			m_USStates.Add("FL", "Florida");
			m_USStates.Add("GA", "Georgia");
			m_USStates.Add("HI", "Hawaii");
			m_USStates.Add("ID", "Idaho");
			m_USStates.Add("IL", "Illinois");
			m_USStates.Add("IN", "Indiana");
			m_USStates.Add("IA", "Iowa");
			m_USStates.Add("KS", "Kansas");
			m_USStates.Add("KY", "Kentucky");
			m_USStates.Add("LA", "Louisiana");
			m_USStates.Add("ME", "Maine");
			m_USStates.Add("MD", "Maryland");
			m_USStates.Add("MA", "Massachusetts");
			m_USStates.Add("MI", "Michigan");
			m_USStates.Add("MN", "Minnesota");
			m_USStates.Add("MS", "Mississippi");
			m_USStates.Add("MO", "Missouri");
			m_USStates.Add("MT", "Montana");
			m_USStates.Add("NE", "Nebraska");
			m_USStates.Add("NV", "Nevada");
			m_USStates.Add("NH", "New Hampshire");
			m_USStates.Add("NJ", "New Jersey");
			m_USStates.Add("NM", "New Mexico");
			m_USStates.Add("NY", "New York");
			m_USStates.Add("NC", "North Carolina");
			m_USStates.Add("ND", "North Dakota");
			m_USStates.Add("OH", "Ohio");
			m_USStates.Add("OK", "Oklahoma");
			m_USStates.Add("OR", "Oregon");
			m_USStates.Add("PA", "Pennsylvania");
			m_USStates.Add("RI", "Rhode Island");
			m_USStates.Add("SC", "South Carolina");
			m_USStates.Add("SD", "South Dakota");
			m_USStates.Add("TN", "Tennessee");
			m_USStates.Add("TX", "Texas");
			m_USStates.Add("UT", "Utah");
			m_USStates.Add("VT", "Vermont");
			m_USStates.Add("VA", "Virginia");
			m_USStates.Add("WA", "Washington");
			m_USStates.Add("WV", "West Virginia");
			m_USStates.Add("WI", "Wisconsin");
			m_USStates.Add("WY", "Wyoming");
		}

		/// <summary>
		/// Entries appear here in name order, but Countries enumerates by code. "AD" (Andorra)
		/// comes first and "AE" (United Arab Emirates) second.
		/// </summary>
		private static void FillCountries()
		{
			m_countries.Add("AF", "Afghanistan");
			m_countries.Add("AL", "Albania");
			m_countries.Add("DZ", "Algeria");
			m_countries.Add("AS", "American Samoa");
			m_countries.Add("AD", "Andorra");
			m_countries.Add("AO", "Angola");
			m_countries.Add("AI", "Anguilla");
			m_countries.Add("AQ", "Antarctica");
			m_countries.Add("AG", "Antigua and Barbuda");
			m_countries.Add("AR", "Argentina");
			m_countries.Add("AM", "Armenia");
			m_countries.Add("AW", "Aruba");
			m_countries.Add("AU", "Australia");
			m_countries.Add("AT", "Austria");
			m_countries.Add("AZ", "Azerbaijan");
			m_countries.Add("BS", "Bahamas");
			m_countries.Add("BH", "Bahrain");
			m_countries.Add("BD", "Bangladesh");
			m_countries.Add("BB", "Barbados");
			m_countries.Add("BY", "Belarus");
			m_countries.Add("BE", "Belgium");
			m_countries.Add("BZ", "Belize");
			m_countries.Add("BJ", "Benin");
			m_countries.Add("BM", "Bermuda");
			m_countries.Add("BT", "Bhutan");
			m_countries.Add("BO", "Bolivia");
			m_countries.Add("BA", "Bosnia and Herzegovina");
			m_countries.Add("BW", "Botswana");
			m_countries.Add("BV", "Bouvet Island");
			m_countries.Add("BR", "Brazil");
			m_countries.Add("BN", "Brunei Darussalam");
			m_countries.Add("BG", "Bulgaria");
			m_countries.Add("BF", "Burkina Faso");
			m_countries.Add("BI", "Burundi");
			m_countries.Add("KH", "Cambodia");
			m_countries.Add("CM", "Cameroon");
			m_countries.Add("CA", "Canada");
			m_countries.Add("CV", "Cape Verde");
			m_countries.Add("KY", "Cayman Islands");
			m_countries.Add("CF", "Central African Republic");
			m_countries.Add("TD", "Chad");
			m_countries.Add("CL", "Chile");
			m_countries.Add("CN", "China");
			m_countries.Add("CX", "Christmas Island");
			m_countries.Add("CC", "Cocos (Keeling) Islands");
			m_countries.Add("CO", "Colombia");
			m_countries.Add("KM", "Comoros");
			m_countries.Add("CD", "Congo, Democratic Republic");
			m_countries.Add("CG", "Congo");
			m_countries.Add("CK", "Cook Islands");
			m_countries.Add("CR", "Costa Rica");
			m_countries.Add("CI", "Cote D'Ivoire");
			m_countries.Add("HR", "Croatia");
			m_countries.Add("CY", "Cyprus");
			m_countries.Add("CZ", "Czech Republic");
			m_countries.Add("DK", "Denmark");
			m_countries.Add("DJ", "Djibouti");
			m_countries.Add("DM", "Dominica");
			m_countries.Add("DO", "Dominican Republic");
			m_countries.Add("EC", "Ecuador");
			m_countries.Add("EG", "Egypt");
			m_countries.Add("SV", "El Salvador");
			m_countries.Add("GQ", "Equatorial Guinea");
			m_countries.Add("ER", "Eritrea");
			m_countries.Add("EE", "Estonia");
			m_countries.Add("ET", "Ethiopia");
			m_countries.Add("FK", "Falkland Islands");
			m_countries.Add("FO", "Faroe Islands");
			m_countries.Add("FJ", "Fiji");
			m_countries.Add("FI", "Finland");
			m_countries.Add("FR", "France");
			m_countries.Add("GF", "French Guiana");
			m_countries.Add("PF", "French Polynesia");
			m_countries.Add("GA", "Gabon");
			m_countries.Add("GM", "Gambia");
			m_countries.Add("GE", "Georgia");
			m_countries.Add("DE", "Germany");
			m_countries.Add("GH", "Ghana");
			m_countries.Add("GI", "Gibraltar");
			m_countries.Add("GR", "Greece");
			m_countries.Add("GL", "Greenland");
			m_countries.Add("GD", "Grenada");
			m_countries.Add("GP", "Guadeloupe");
			m_countries.Add("GU", "Guam");
			m_countries.Add("GT", "Guatemala");
			m_countries.Add("GN", "Guinea");
			m_countries.Add("GW", "Guinea-Bissau");
			m_countries.Add("GY", "Guyana");
			m_countries.Add("HT", "Haiti");
			m_countries.Add("HM", "Heard & Mcdonald Islands");
			m_countries.Add("VA", "Holy See");
			m_countries.Add("HN", "Honduras");
			m_countries.Add("HK", "Hong Kong");
			m_countries.Add("HU", "Hungary");
			m_countries.Add("IS", "Iceland");
			m_countries.Add("IN", "India");
			m_countries.Add("ID", "Indonesia");
			m_countries.Add("IQ", "Iraq");
			m_countries.Add("IE", "Ireland");
			m_countries.Add("IL", "Israel");
			m_countries.Add("IT", "Italy");
			m_countries.Add("JM", "Jamaica");
			m_countries.Add("JP", "Japan");
			m_countries.Add("JO", "Jordan");
			m_countries.Add("KZ", "Kazakhstan");
			m_countries.Add("KE", "Kenya");
			m_countries.Add("KI", "Kiribati");
			m_countries.Add("KR", "Korea, Republic of");
			m_countries.Add("KV", "Kosovo");
			m_countries.Add("KW", "Kuwait");
			m_countries.Add("KG", "Kyrgyzstan");
			m_countries.Add("LA", "Laos");
			m_countries.Add("LV", "Latvia");
			m_countries.Add("LB", "Lebanon");
			m_countries.Add("LS", "Lesotho");
			m_countries.Add("LR", "Liberia");
			m_countries.Add("LY", "Libyan Arab Jamahiriya");
			m_countries.Add("LI", "Liechtenstein");
			m_countries.Add("LT", "Lithuania");
			m_countries.Add("LU", "Luxembourg");
			m_countries.Add("MO", "Macao");
			m_countries.Add("MK", "Macedonia");
			m_countries.Add("MG", "Madagascar");
			m_countries.Add("MW", "Malawi");
			m_countries.Add("MY", "Malaysia");
			m_countries.Add("MV", "Maldives");
			m_countries.Add("ML", "Mali");
			m_countries.Add("MT", "Malta");
			m_countries.Add("MH", "Marshall Islands");
			m_countries.Add("MQ", "Martinique");
			m_countries.Add("MR", "Mauritania");
			m_countries.Add("MU", "Mauritius");
			m_countries.Add("YT", "Mayotte");
			m_countries.Add("MX", "Mexico");
			m_countries.Add("FM", "Micronesia");
			m_countries.Add("MD", "Moldova");
			m_countries.Add("MC", "Monaco");
			m_countries.Add("MN", "Mongolia");
			m_countries.Add("ME", "Montenegro");
			m_countries.Add("MS", "Montserrat");
			m_countries.Add("MA", "Morocco");
			m_countries.Add("MZ", "Mozambique");
			m_countries.Add("NA", "Namibia");
			m_countries.Add("NR", "Nauru");
			m_countries.Add("NP", "Nepal");
			m_countries.Add("NL", "Netherlands");
			m_countries.Add("AN", "Netherlands Antilles");
			m_countries.Add("NC", "New Caledonia");
			m_countries.Add("NZ", "New Zealand");
			m_countries.Add("NI", "Nicaragua");
			m_countries.Add("NE", "Niger");
			m_countries.Add("NG", "Nigeria");
			m_countries.Add("NU", "Niue");
			m_countries.Add("NF", "Norfolk Island");
			m_countries.Add("MP", "Northern Mariana Islands");
			m_countries.Add("NO", "Norway");
			m_countries.Add("OM", "Oman");
			m_countries.Add("PK", "Pakistan");
			m_countries.Add("PW", "Palau");
			m_countries.Add("PS", "Palestinian Territory");
			m_countries.Add("PA", "Panama");
			m_countries.Add("PG", "Papua New Guinea");
			m_countries.Add("PY", "Paraguay");
			m_countries.Add("PE", "Peru");
			m_countries.Add("PH", "Philippines");
			m_countries.Add("PN", "Pitcairn");
			m_countries.Add("PL", "Poland");
			m_countries.Add("PT", "Portugal");
			m_countries.Add("PR", "Puerto Rico");
			m_countries.Add("QA", "Qatar");
			m_countries.Add("RE", "Reunion");
			m_countries.Add("RO", "Romania");
			m_countries.Add("RU", "Russian Federation");
			m_countries.Add("RW", "Rwanda");
			m_countries.Add("SH", "Saint Helena");
			m_countries.Add("KN", "Saint Kitts and Nevis");
			m_countries.Add("LC", "Saint Lucia");
			m_countries.Add("PM", "Saint Pierre and Miquelon");
			m_countries.Add("WS", "Samoa");
			m_countries.Add("SM", "San Marino");
			m_countries.Add("ST", "Sao Tome and Principe");
			m_countries.Add("SA", "Saudi Arabia");
			m_countries.Add("SN", "Senegal");
			m_countries.Add("RS", "Serbia");
			m_countries.Add("SC", "Seychelles");
			m_countries.Add("SL", "Sierra Leone");
			m_countries.Add("SG", "Singapore");
			m_countries.Add("SK", "Slovakia");
			m_countries.Add("SI", "Slovenia");
			m_countries.Add("SB", "Solomon Islands");
			m_countries.Add("SO", "Somalia");
			m_countries.Add("ZA", "South Africa");
			m_countries.Add("ES", "Spain");
			m_countries.Add("LK", "Sri Lanka");
			m_countries.Add("SR", "Suriname");
			m_countries.Add("SJ", "Svalbard and Jan Mayen");
			m_countries.Add("SZ", "Swaziland");
			m_countries.Add("SE", "Sweden");
			m_countries.Add("CH", "Switzerland");
			m_countries.Add("TW", "Taiwan");
			m_countries.Add("TJ", "Tajikistan");
			m_countries.Add("TZ", "Tanzania");
			m_countries.Add("TH", "Thailand");
			m_countries.Add("TL", "Timor-Leste");
			m_countries.Add("TG", "Togo");
			m_countries.Add("TK", "Tokelau");
			m_countries.Add("TO", "Tonga");
			m_countries.Add("TT", "Trinidad and Tobago");
			m_countries.Add("TN", "Tunisia");
			m_countries.Add("TR", "Turkey");
			m_countries.Add("TM", "Turkmenistan");
			m_countries.Add("TC", "Turks and Caicos Islands");
			m_countries.Add("TV", "Tuvalu");
			m_countries.Add("UG", "Uganda");
			m_countries.Add("UA", "Ukraine");
			m_countries.Add("AE", "United Arab Emirates");
			// Every code in this list must stay unique. A repeated code would make Add throw on
			// the first read of Countries.
			m_countries.Add("GB", "United Kingdom");
			m_countries.Add("US", "United States");
			m_countries.Add("UY", "Uruguay");
			m_countries.Add("UZ", "Uzbekistan");
			m_countries.Add("VU", "Vanuatu");
			m_countries.Add("VE", "Venezuela");
			m_countries.Add("VN", "Vietnam");
			m_countries.Add("VG", "Virgin Islands, British");
			m_countries.Add("VI", "Virgin Islands, U s");
			m_countries.Add("WF", "Wallis and Futuna");
			m_countries.Add("EH", "Western Sahara");
			m_countries.Add("YE", "Yemen");
			m_countries.Add("ZM", "Zambia");
			m_countries.Add("ZW", "Zimbabwe");
		}

		/// <summary>
		/// The tables start empty and are filled on demand by the properties above. Because they
		/// are static, one set of tables is shared by all callers in the AppDomain.
		/// </summary>
		private static SortedDictionary<string, string> m_countries = new SortedDictionary<string, string>();
		private static SortedDictionary<string, string> m_USStates = new SortedDictionary<string, string>();
		private static SortedDictionary<string, string> m_CanadaStates = new SortedDictionary<string, string>();

	}
}
