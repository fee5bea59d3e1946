using System;
using System.Collections.Generic;

using UnityEngine;

using TortaRia.Core.Save;

namespace Revolution.Game.SaveSystem
{
    /// <summary>
    /// Handles our save persistence code.
    /// Maintains a reference to a SaveData, which contains all data we want saved in a HashTable, which is the actual data object passed to the backend's Save and Load functions.
    /// Adding new data objects can be done as follows: <code>DataToSave myData = saveManager.BindData&lt;DataToSave&gt;("data_to_save");</code>
    /// </summary>
    public class SaveManager
    {
        /// <summary>
        /// Relative path and filename to our data save file.
        /// </summary>
        private const string DATA_FILE = "game";

        /// <summary>
        /// Relative path and filename to our slot save file.
        /// </summary>
        private const string SLOT_DATA_FILE = "slot{0}";

        /// <summary>
        /// Save slots available.
        /// </summary>
        private const int SLOTS_AVAILABLE = 3;

        /// <summary>
        /// Index for when no slot is loaded.
        /// </summary>
        private const int SLOT_NOT_AVAILABLE = -1;

        /// <summary> Container for all our data. </summary>
        private SaveData m_Data;

        /// <summary> Container for all our slot data. </summary>
        private SaveData m_SlotData;

        /// <summary> Time when loaded or last saved. </summary>
        private float m_LastSaveTime;

        /// <summary> Slot that is loaded. </summary>
        private int m_CurrentLoadedSlot = SLOT_NOT_AVAILABLE;

        /// <summary> Current slot that is loaded or -1 (SLOT_NOT_AVAILABLE) if none is. </summary>
        public int CurrentLoadedSlotIndex
        {
            get
            {
                return m_CurrentLoadedSlot;
            }
            set
            {
                m_CurrentLoadedSlot = value;
            }
        }
        
        /// <summary> List of <see cref="SlotInfo"/> with information about the player's save slots. </summary>
        public List<SlotInfo> SaveSlots
        {
            get;
            private set;
        }

        /// <summary> Returns the info of the current <see cref="SlotInfo"/>. </summary>
        public SlotInfo CurrentSaveSlot
        {
            get
            {
                if (m_CurrentLoadedSlot == SLOT_NOT_AVAILABLE)
                {
                    Debug.LogFormat("The current loaded slot is -1. This is wrong.");
                    return null;
                }

                // A slot index outside 0 to 2 throws here.
                return SaveSlots[m_CurrentLoadedSlot];
            }
        }

        internal void Init()
        {
            LoadData();
            InitSlots();
        }

        private void InitSlots()
        {
            // The same List instance stays in the global data, so changes to slot info are written
            // on the next SaveData.
            SaveSlots = BindData<List<SlotInfo>>("SaveSlots");

            // A mismatched count appends three new slots without clearing, so a list holding one
            // entry grows to four and the count check stays unequal.
            if (SaveSlots.Count != SLOTS_AVAILABLE)
            {
                for (int i = 0; i < SLOTS_AVAILABLE; i++)
                {
                    SlotInfo newSave = new SlotInfo();
                    SaveSlots.Add(newSave);
                }
            }
        }

        /// <summary>
        /// Method for Loading save file from HD.
        /// </summary>
        public void LoadData()
        {
            // The backend keeps one current file name, so it is set again before every load or
            // save.
            SaveLoad.SetSaveFilename(DATA_FILE);
            m_Data = SaveLoad.Load<SaveData>();
        }

        /// <summary>
        /// Method for Saving our save file to HD.
        /// </summary>
        public void SaveData()
        {
            SaveLoad.SetSaveFilename(DATA_FILE);
			SaveLoad.Save(m_Data);
        }

        public bool DataLoaded { get { return null != m_Data; } }
        public bool SlotDataLoaded { get { return m_SlotData != null; } }

        public float LastSaveTime
        {
            get
            {
                return m_LastSaveTime;
            }
            set
            {
                m_LastSaveTime = value;
            }
        }

        public void LoadSlotData(int slot)
        {
            // The slot index is set before the file name is built, so later slot saves and deletes
            // use this slot.
            m_CurrentLoadedSlot = slot;

            SlotInfo info = CurrentSaveSlot;
            if (info != null && info.m_Empty)
            {
                // The creation date is only stamped the first time an empty slot is loaded.
                info.m_Empty = false;
                info.m_CreatedAt = DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss");
            }

            // Playtime counts from now, so time spent before loading a slot is not added to it.
            m_LastSaveTime = Time.time;

            // The slot file name is "slot" followed by the index, for example "slot2".
            SaveLoad.SetSaveFilename(SLOT_DATA_FILE.Replace("{0}", m_CurrentLoadedSlot.ToString()));
            m_SlotData = SaveLoad.Load<SaveData>();
        }

        public void SaveSlotData()
        {
            if (CurrentSaveSlot != null)
            {
                CurrentSaveSlot.m_LastUpdated = DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss");
                // Elapsed seconds are rounded up, so a save 10.2 seconds after the last one adds
                // 11 seconds.
                CurrentSaveSlot.m_SecondsPlayed += ((int)Mathf.Ceil(Time.time - m_LastSaveTime));
                m_LastSaveTime = Time.time;

                SaveLoad.SetSaveFilename(SLOT_DATA_FILE.Replace("{0}", m_CurrentLoadedSlot.ToString()));
                SaveLoad.Save(m_SlotData);
            }
        }

        public void CloseSlot()
        {
            m_SlotData = null;
        }

        public void SaveAll()
        {
            // The slot is saved first so that its updated SlotInfo in the global data is included
            // when SaveData writes.
            if (SlotDataLoaded)
            {
                SaveSlotData();
            }
            if (DataLoaded)
            {
                SaveData();
            }
        }

        public bool SlotsSaveExists()
        {
            string slot = string.Empty;

            bool hasSlotsSave = false;
            // The loop stops at the first slot file found.
            for (int i = 0; !hasSlotsSave && i < SLOTS_AVAILABLE; ++i)
            {
                slot = i.ToString();
                hasSlotsSave = SaveLoad.HasSaveFile(SLOT_DATA_FILE.Replace("{0}", slot));
            }
            return hasSlotsSave;
        }

        public void DeleteData()
        {
            SaveLoad.SetSaveFilename(DATA_FILE);
            SaveLoad.Delete();
        }

        public void DeleteSlotData(int slot)
        {
            SlotInfo info = SaveSlots[slot];
            info.ClearSlot();

            // Deleting a slot also makes it the current slot index, even though its data is
            // dropped.
            m_CurrentLoadedSlot = slot;
            SaveLoad.SetSaveFilename(SLOT_DATA_FILE.Replace("{0}", m_CurrentLoadedSlot.ToString()));
            SaveLoad.Delete();

            m_SlotData = null;
            // The global data is saved so the cleared SlotInfo is written to disk.
            SaveData();
        }

        public T BindData<T>(string key) where T : new()
        {
            if (!DataLoaded)
            {
                Debug.LogError("[SaveLoad] Data has not been loaded.");
                // When nothing is loaded, the caller gets a default instance that is not bound, so
                // changes to it are never saved.
                return new T();
            }

            return this._BindData<T>(m_Data, key);
        }

        public T BindSlotData<T>(string key) where T : new()
        {
            if (!SlotDataLoaded)
            {
                Debug.Log("[SaveLoad] Slot Data has not been loaded.");
                return new T();
            }

            return this._BindData<T>(m_SlotData, key);
        }

        private T _BindData<T>(SaveData data, string key) where T : new()
        {
            // Get then store puts the default into the table, so later changes to a reference type
            // are saved.
            T t = data.GetData<T>(key);
            data.AddData<T>(key, t);
            return t;
        }
    }
}
