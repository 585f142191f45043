/*
 * Holds the registry section and key names used for licence activation settings. It also reads the
 * licence expiry warning threshold from the application settings once, with a default of 60, and
 * caches it for later reads.
 */
namespace melleVan.Core
{
    class LicActivation
    {
		public const string RegActivationSection = "ActivationInfo";
		public const string RegActivationRegInfoSection = "ActivationInfo\\RegData";
		public const string RegActivationKey_ParWarning = "ParWarning";
		public const string RegActivationKey_use_IE_Proxy = "UseIE_Proxy";
		public const string RegActivationKey_Mode = "Mode";
		public const int RegActivationKey_DefMode = 0;
		public const string RegActivationKey_Proxy = "Proxy";
		public const string RegActivationKey_ProxyPort = "ProxyPort";
		public const string RegActivationKey_ProxyPW = "ProxyCred";
		public const string RegActivationKey_Threshold = "LicExpireThreshold";

		/// <summary>
		/// Licence states in rising severity; each matches the status bar warning of the same
		/// number, and NORMAL shows none.
		/// </summary>
		public enum LicState
		{
			LIC_NORMAL = 0,
			LIC_FIRST_ERROR = 1,
			LIC_DEMO = 2,
			LIC_ALMOST_DEAD = 3,
			LIC_DEAD = 4
		}

        /// <summary>
        /// The value -1 marks the threshold as not yet read, so a stored value of -1 would be read
        /// again on every get.
        /// </summary>
        private static int m_licExpireThreshold = -1;
		public static int LicExpireThreshold
		{
			get
			{
				if (m_licExpireThreshold == -1) m_licExpireThreshold = AppSettings.read<int>(RegActivationSection, RegActivationKey_Threshold, 60);
				return m_licExpireThreshold;
			}
		}
	}
}
