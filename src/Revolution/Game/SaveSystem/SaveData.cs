using System;
using System.Collections;
using UnityEngine;

namespace Revolution.Game.SaveSystem
{
    /// <summary>
    /// Container for a <see cref="Hashtable"/>.
    /// Each entry in the <see cref="Hashtable"/> is the data.
    /// Using this container allows us to abstract the way we save and load data.
    /// </summary>
    [Serializable]
    public class SaveData
    {
        /// <summary>
        /// Data <see cref="Hashtable"/> that should retain all data.
        /// </summary>
        public Hashtable m_Data;

        public SaveData()
        {
            m_Data = new Hashtable();
        }

        /// <summary>
        /// Adds data, simple as that.
        /// </summary>
        public void AddData<T>(string key, T data)
        {
            // Replaces the value when the key exists, because Hashtable.Add would throw on a
            // duplicate key.
            if (m_Data.Contains(key))
            {
                m_Data[key] = data;
            }
            else
            {
                m_Data.Add(key, data);
            }
        }

        /// <summary>
        /// Gets data. We require a default constructor to make sure we get sane default values in case they don't exist.
        /// </summary>
        public T GetData<T>(string key) where T : new()
        {
            if (m_Data.Contains(key))
            {
                // Read back from disk the value is a JSON token: it is made a T and stored back, so
                // later binds share the same object.
                if (m_Data[key] is Newtonsoft.Json.Linq.JToken)
                    m_Data[key] = ((Newtonsoft.Json.Linq.JToken)m_Data[key]).ToObject<T>(Newtonsoft.Json.JsonSerializer.Create(TortaRia.Core.Save.SaveLoad.Settings));
                return (T)m_Data[key];
            }
            // A missing key gives a fresh default instance, and that instance is not stored.
            return new T();
        }
    }
}
