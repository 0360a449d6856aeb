// Stand-in for BitMiracle.Docotic's licence manager. No licence server or key is at hand, so
// every key is refused.
using System;

namespace BitMiracle.Docotic
{
    public static class LicenseManager
    {
        /// <summary> Refuses every key: this stand-in holds no valid licence </summary>
        public static void AddLicenseData(string licenseData)
        {
            throw new InvalidOperationException("The Docotic.Pdf stand-in accepts no licence key.");
        }
    }
}
