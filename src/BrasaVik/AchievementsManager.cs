/*
 * Keeps the unlocked achievement ids in a list stored as one comma-joined string under a single
 * key of PreviewLabs.PlayerPrefs. Load replaces the list from storage, Save writes it back, and
 * UnlockAchievement adds new ids and tells the HUD. Singleton is the last instance to run Awake.
 */
using UnityEngine;
using System.Collections.Generic;

namespace BrasaVik
{
    /// <summary>
    /// Keeps the ids of the achievements unlocked on this device. Each unlocks once and shows the
    /// HUD banner then.
    /// </summary>
    public class AchievementsManager : MonoBehaviour
    {
        const string UNLOCKED_KEY = "ACHIEVEMENTS_UNLOCKED";

        private List<string> m_UnlockedIDs = new List<string>();

        private static AchievementsManager s_pSingleton = null;
        public static AchievementsManager Singleton { get { return s_pSingleton; } }

        void Awake()
        {
            s_pSingleton = this;
        }

        public void UnlockAchievement(string id)
        {
            // Ids already in the list return here, so the HUD is told of each id once per loaded
            // list.
            if (m_UnlockedIDs.Contains(id))
            {
                return;
            }

            m_UnlockedIDs.Add(id);
            HUDManager.Singleton.NotifyAchievementUnlocked(id);
        }

        /// <summary>
        /// An achievement prefab is named after its id.
        /// </summary>
        public void UnlockAchievement(GameObject achievement)
        {
            UnlockAchievement(achievement.name);
        }

        public void Load()
        {
            m_UnlockedIDs.Clear();
            string unlocked = PreviewLabs.PlayerPrefs.GetString(UNLOCKED_KEY, string.Empty);
            // Splitting an empty string would give one empty id, so nothing saved means an empty
            // list.
            if (unlocked.Length > 0)
            {
                m_UnlockedIDs.AddRange(unlocked.Split(','));
            }
        }

        public void Save()
        {
            // For example, ids a and b are saved as "a,b"; an empty list saves an empty string.
            PreviewLabs.PlayerPrefs.SetString(UNLOCKED_KEY, string.Join(",", m_UnlockedIDs.ToArray()));
        }

        public string DebugPrint()
        {
            string debug_str = "\nACHIEVEMENTS DATA\n";
            foreach (string id in m_UnlockedIDs)
            {
                debug_str += id + "\n";
            }
            return debug_str;
        }
    }
}
