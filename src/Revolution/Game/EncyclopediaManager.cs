using System;
using System.Collections.Generic;
using Revolution.Game.Messaging;
using TortaRia.Core.Messaging;
using UnityEngine;

namespace Revolution.Game
{
    /// <summary>
    /// Keeps the encyclopedia entries the player has unlocked in the slot's saved data and shows the
    /// encyclopedia screen with only those entries. Lives on the GameManager's object; Init must run
    /// once before any Show.
    /// </summary>
    public class EncyclopediaManager : MonoBehaviour
    {
        /// <summary>
        /// Entry ids. The int value of each is the id of its EncyclopediaEntry, so the order must not
        /// change. MoveUnits is id 0, which the screen shows with its stats panel.
        /// </summary>
        public enum Entries
        {
            MoveUnits,
            Attacking,
            PilotingAutos,
            GuideButtons,
            Targets,
            Towers,
            AttackingAutoPilot,
            RepairingAutos,
            HealingAllies,
            EnemyRange,
            DamageHealVariation,
            TileProperties,
            Newspapaer,
            Invasion,
            RangedAttacks,
            ReforcingAttacks
        }

        /// <summary>
        /// Ids of the unlocked entries, in the order they were unlocked.
        /// </summary>
        [Serializable]
        public class UnlockedEntries
        {
            public List<int> m_Entries = new List<int>();
        }

        /// <summary>
        /// Key of the unlocked entries in the slot's saved data.
        /// </summary>
        private const string UNLOCKED_ENTRIES_KEY = "encyclopedia_entries";

        [SerializeField]
        private Encyclopedia m_Encyclopedia;
        [SerializeField]
        private EncyclopediaUI m_EncyclopediaUIPrefab;

        private EncyclopediaUI m_EncyclopediaUI;

        /// <summary>
        /// Creates the screen under this object, so it survives scene loads with the GameManager, and
        /// builds its buttons once. The screen starts hidden.
        /// </summary>
        internal void Init()
        {
            m_EncyclopediaUI = Instantiate(m_EncyclopediaUIPrefab);
            m_EncyclopediaUI.transform.SetParent(transform);
            m_EncyclopediaUI.Create(m_Encyclopedia);
            m_EncyclopediaUI.gameObject.SetActive(false);
        }

        /// <summary>
        /// Adds the entry to the slot's unlocked list and saves the slot. Only a new unlock is
        /// announced with ENTRY_UNLOCKED; an entry already in the list changes nothing.
        /// </summary>
        public void UnlockEncyclopediaEntry(Entries entry)
        {
            UnlockedEntries unlockedEntries = GetUnlockedEntries();
            if (unlockedEntries.m_Entries.Contains((int)entry))
            {
                return;
            }

            unlockedEntries.m_Entries.Add((int)entry);
            GameManager.Instance.SaveManager.SaveSlotData();

            EncyclopediaEvent entryEvent = new EncyclopediaEvent(entry);
            MessagingManager.Instance.DispatchEvent("GameManager", EncyclopediaEvent.ENTRY_UNLOCKED, entryEvent);
        }

        /// <summary>
        /// Shows the screen with the unlocked entries and selects the first one unlocked.
        /// </summary>
        public void Show()
        {
            UnlockedEntries unlockedEntries = GetUnlockedEntries();
            m_EncyclopediaUI.Show(unlockedEntries);
            m_EncyclopediaUI.SelectFirst(unlockedEntries);
        }

        /// <summary>
        /// Shows the screen with the unlocked entries and selects the given entry id.
        /// </summary>
        public void Show(int id)
        {
            m_EncyclopediaUI.Show(GetUnlockedEntries(), id);
        }

        /// <summary>
        /// Bound on every use, because the loaded slot can change while the GameManager lives.
        /// </summary>
        private UnlockedEntries GetUnlockedEntries()
        {
            return GameManager.Instance.SaveManager.BindSlotData<UnlockedEntries>(UNLOCKED_ENTRIES_KEY);
        }
    }
}
