using System;
using System.Globalization;
using UnityEngine;

namespace Velralix.Common
{
    /// <summary>
    /// A moment kept in PlayerPrefs under a key, and whether a period has passed since then.
    /// </summary>
    public class SavedDate
    {
        public enum PeriodType
        {
            Hours
        }

        private string m_key;
        private TimeSpan m_period;

        public SavedDate(string key, float period, PeriodType periodType)
        {
            m_key = key;
            m_period = TimeSpan.FromHours(period);
        }

        public bool WasSaved
        {
            get { return PlayerPrefs.HasKey(m_key); }
        }

        public bool IsPeriodOver
        {
            get
            {
                long ticks = long.Parse(PlayerPrefs.GetString(m_key, "0"), CultureInfo.InvariantCulture);
                return DateTime.UtcNow - new DateTime(ticks, DateTimeKind.Utc) >= m_period;
            }
        }

        /// <summary>
        /// Stores the present moment; with isSaveToDisk the PlayerPrefs are written at once.
        /// </summary>
        public void Save(bool isSaveToDisk)
        {
            PlayerPrefs.SetString(m_key, DateTime.UtcNow.Ticks.ToString(CultureInfo.InvariantCulture));
            if (isSaveToDisk)
            {
                PlayerPrefs.Save();
            }
        }
    }
}
