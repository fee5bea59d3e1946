/*
 * Saves and loads one object as JSON in a file whose path joins a static save path and a file
 * name. SetSavePath and SetSaveFilename choose the file, and Save, Load and Delete then act on it.
 * Load returns a new T when the file is missing.
 */
using UnityEngine;
using System.IO;
using System;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace TortaRia.Core.Save
{
    public static class SaveLoad
    {
        public  static void SetSaveFilename(string filename)
        {
            // The extension is added here: SetSaveFilename("slot1") makes the file slot1.save.
            m_SaveFilename = filename + ".save";
        }

        public static void SetSavePath(string path)
        {
            // The parts are joined by plain concatenation, so the path must end in a separator.
            m_SavePath = path;
        }

        public static void Save<T>(T data)
        {
            string fullPath = m_SavePath + m_SaveFilename;

            string json = JsonConvert.SerializeObject(data, Settings);

            // Overwrites any file already there.
            File.WriteAllText(fullPath, json);
        }

        #region LOADING

        public static bool HasSaveFile(string saveFileName)
        {
            // Takes a name without its extension and ignores the chosen file name:
            // HasSaveFile("slot1") checks for slot1.save in the save path.
            return File.Exists(m_SavePath + saveFileName + ".save");
        }

        public static T Load<T>() where T : new()
        {
            string fullPath = m_SavePath + m_SaveFilename;
         
            if (File.Exists(fullPath))
            {
                string json = File.ReadAllText(fullPath);

                return JsonConvert.DeserializeObject<T>(json, Settings);
            }
            else
            {
                return new T();
            }
        }

        #endregion

        public static void Delete()
        {
            string fullPath = m_SavePath + m_SaveFilename;

            if (File.Exists(fullPath))
            {
                try
                {
                    File.Delete(fullPath);
                }
                catch (Exception ex)
                {
                    Debug.LogException(ex);
                }
            }
            else
            {
                StringBuilder sb = new StringBuilder();
                sb.Append("File ").Append(fullPath).Append(" does not exist!");

                Debug.LogWarning(sb.ToString());
            }
        }

        private static string m_SaveFilename = "game.save";

        /// <summary>
        /// The saved classes are [Serializable]: all their fields are kept, private ones too, but
        /// not those marked [NonSerialized].
        /// </summary>
        public static readonly JsonSerializerSettings Settings = new JsonSerializerSettings { ContractResolver = new DefaultContractResolver { IgnoreSerializableAttribute = false } };

        /// <summary>
        /// Set when the class is first used, to Unity's persistent data folder plus a slash.
        /// </summary>
        private static string m_SavePath = Application.persistentDataPath + "/";        
    }
}
