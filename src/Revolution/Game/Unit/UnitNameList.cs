/*
 * Supplies random first and last names for units from text assets holding one name per line. The
 * names are split into a default group and a mountain group, each with male and female lists.
 * UnitNameListLibrary.Init must run first to build the runtime lists. GetName then picks the group
 * by role and the list by the unit's gender, and writes both names into the UnitInfo. Names are
 * drawn without replacement, and a list is refilled from its text asset as soon as its last entry
 * is taken, so no name repeats until its list runs out.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Revolution.Game.Unit
{
    public class UnitNameList : ScriptableObject
    {
        public UnitNameGroup m_DefaultNames;
        public UnitNameGroup m_MountainNames;
    }

    [System.Serializable]
    public class UnitNameGroup
    {
        public UnitNameGender m_MaleNames;
        public UnitNameGender m_FemaleNames;
    }

    [System.Serializable]
    public class UnitNameGender
    {
        public TextAsset m_Names;
        public TextAsset m_LastNames;
    }

    [System.Serializable]
    public class UnitNameGroupList
    {
        public UnitNameGenderList m_MaleNames;
        public UnitNameGenderList m_FemaleNames;

        public UnitNameGroupList(UnitNameGroup group)
        {
            this.m_MaleNames = new UnitNameGenderList(group.m_MaleNames);
            this.m_FemaleNames = new UnitNameGenderList(group.m_FemaleNames);
        }

        public void GetName(bool male, out string fullName, out string shortName)
        {
            if (male)
            {
                this.m_MaleNames.GetName(out fullName, out shortName);
            }
            else
            {
                this.m_FemaleNames.GetName(out fullName, out shortName);
            }
        }
    }

    [System.Serializable]
    public class UnitNameGenderList
    {
        public List<string> m_Names;
        public List<string> m_LastNames;

        private UnitNameGender m_NameGender;

        public UnitNameGenderList(UnitNameGender nameGender)
        {
            this.m_NameGender = nameGender;
            this.ResetList(out m_Names, m_NameGender.m_Names);
            this.ResetList(out m_LastNames, m_NameGender.m_LastNames);
        }

        /// <summary>
        /// Splits on '\n' and '\r' and drops empty entries, so a blank line, a closing line break or
        /// a Windows line ending gives no name and adds nothing to one.
        /// </summary>
        private void ResetList(out List<string> list, TextAsset baseList)
        {
            list = baseList.text.Split(new char[] { '\n', '\r' }, System.StringSplitOptions.RemoveEmptyEntries).ToList();
        }

        /// <summary>
        /// Example: "Alexander" and "Smith" give the full name "Alexander Smith". Their lengths add
        /// up to 14, which is above 11, so the short name becomes "A.Smith".
        /// </summary>
        public void GetName(out string fullName, out string shortName)
        {
            fullName = string.Empty;
            shortName = string.Empty;
            string resultName = string.Empty;
            if (this.TryRandomName(ref resultName, ref this.m_Names))
            {
                this.ResetList(out this.m_Names, this.m_NameGender.m_Names);
            }
            string resultLastName = string.Empty;
            if (this.TryRandomName(ref resultLastName, ref this.m_LastNames))
            {
                this.ResetList(out this.m_LastNames, this.m_NameGender.m_LastNames);
            }
            fullName = resultName + " " + resultLastName;
            if (resultName.Length + resultLastName.Length > 11)
            {
                // resultName[0] is a char, and adding it to the string "." yields text, not a
                // number.
                shortName = resultName[0] + "." + resultLastName;
            }
            else
            {
                shortName = fullName;
            }
        }

        /// <summary>
        /// Appends a random entry to text and removes it from the list. It returns true once the
        /// list is empty, which tells the caller to reload it, so a one-entry list reloads after
        /// every draw.
        /// </summary>
        private bool TryRandomName(ref string text, ref List<string> list)
        {
            int randIndex = UnityEngine.Random.Range(0, list.Count);
            text += list[randIndex];
            list.RemoveAt(randIndex);
            return list.Count < 1;
        }
    }

    public class UnitNameListLibrary : MonoBehaviour
    {
        [SerializeField]
        private UnitNameList m_NameList;

        private UnitNameGroupList m_DefaultNames;
        private UnitNameGroupList m_MountainNames;

        /// <summary>
        /// Role index whose units take names from the mountain group; every other role uses the
        /// default group.
        /// </summary>
        private int m_MountainRole;

        public void Init(int mountainRole)
        {
            this.m_MountainRole = mountainRole;
            this.m_DefaultNames = new UnitNameGroupList(m_NameList.m_DefaultNames);
            this.m_MountainNames = new UnitNameGroupList(m_NameList.m_MountainNames);
        }

        public void GetName(UnitInfo unitInfo)
        {
            if (unitInfo.m_Role != m_MountainRole)
            {
                this.m_DefaultNames.GetName(unitInfo.m_Data.m_IsMale, out unitInfo.m_FullName, out unitInfo.m_Name);
            }
            else
            {
                this.m_MountainNames.GetName(unitInfo.m_Data.m_IsMale, out unitInfo.m_FullName, out unitInfo.m_Name);
            }
        }
    }
}
