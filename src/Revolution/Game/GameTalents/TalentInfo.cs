/*
 * Saved talent record: a name plus acquired and available flags. The TalentData asset is not
 * serialized, so Setup re-fetches it by name from the library after loading.
 */
using System;
using UnityEngine;

namespace Revolution.Game.GameTalents {
    [Serializable]
    public class TalentInfo {
        public string m_TalentName;

        public bool m_Aquired;
        public bool m_Available;
        
        /// <summary>
        /// After deserialisation this stays null until Setup is called again, as SetupLoadedUnits
        /// in DeployController does for every unit.
        /// </summary>
        [NonSerialized]
        internal TalentData m_Data;

        public TalentInfo(string name) {
            m_TalentName = name;
            Setup();
        }

        public void Setup() {
            m_Data = GameManager.Instance.TalentLibrary.Get(m_TalentName);
        }
    }
}
