/*
 * Indexes inspector-assigned UnitData by a bitmask built from team and role, and looks up portrait
 * sprites by prefab id. Awake builds the dictionary. Get rebuilds it whenever it is missing or its
 * size no longer matches the array, so lookups also work before Awake has run. The string
 * overloads turn team and role names into layer indices through GameManager's layer managers
 * before building the key. Sprite lookups load from Resources on every call.
 */
namespace Revolution.Game.Unit
{
    using System.Collections.Generic;
    using UnityEngine;

    public class UnitLibrary : MonoBehaviour
    {
        [SerializeField]
        private UnitData[] m_UnitData;

        [SerializeField]
        private SpriteData[] m_Portraits;

        private Dictionary<int, UnitData> m_Dictionary;

        /// <summary>
        /// Sets bit number team and bit number Size()+role, so role bits sit above all team bits.
        /// For example, team 1 with Size 4 and role 2 gives 2 | 64 = 66.
        /// </summary>
        public static int GetUnitID(int team, int role)
        {
            return (1 << team) | (1 << (GameManager.Instance.TeamLayerManager.Size() + role));
        }

        public static int GetUnitID(string team, string role)
        {
            int intTeam = GameManager.Instance.TeamLayerManager.NameToLayer(team);
            int intRole = GameManager.Instance.RoleLayerManager.NameToLayer(role);
            return GetUnitID(intTeam, intRole);
        }

        private void Awake()
        {
            this.Setup();
        }

        /// <summary>
        /// Dictionary.Add throws if two entries share a team and role, so each pair must appear
        /// only once in m_UnitData.
        /// </summary>
        private void Setup()
        {
            this.m_Dictionary = new Dictionary<int, UnitData>();
            for (int i = 0; i < m_UnitData.Length; i++)
            {
                var data = m_UnitData[i];
                int unitID = GetUnitID(data.m_Team, data.m_Role);
                m_Dictionary.Add(unitID, data);
            }
        }

        public UnitData Get(UnitInfo info)
        {
            return this.Get(info.m_Team, info.m_Role);
        }

        public UnitData Get(int teamID, int roleID)
        {
            return this.Get(GetUnitID(teamID, roleID));
        }

        public UnitData Get(string team, string role)
        {
            int intTeam = GameManager.Instance.TeamLayerManager.NameToLayer(team);
            int intRole = GameManager.Instance.RoleLayerManager.NameToLayer(role);
            int unitID = GetUnitID(intTeam, intRole);
            return this.Get(unitID);
        }

        public Sprite GetPreviewSprite(int id)
        {
            UnitData unitData = this.Get(id);
            return unitData.m_MissionPreviewSprite;
        }

        /// <summary>
        /// On a miss it logs an error and returns the default UnitData value rather than throwing.
        /// </summary>
        public UnitData Get(int unitID)
        {
            if (this.m_Dictionary == null || this.m_Dictionary.Count != this.m_UnitData.Length)
            {
                this.Setup();
            }
            UnitData data;
            if (!this.m_Dictionary.TryGetValue(unitID, out data))
            {
                Debug.LogError("Unit not found >> " + unitID);
            }
            return data;
        }

        /// <summary>
        /// A negative portraitId picks a random sprite index and writes it back through ref, so the
        /// caller can reuse the same portrait later. Returns null when no entry has this prefab id.
        /// </summary>
        public Sprite GetDeploySpriteData(int prefabId, ref int portraitId)
        {
            for (int i = 0; i < m_Portraits.Length; i++)
            {
                if (m_Portraits[i].m_PrefabId == prefabId)
                {
                    if (portraitId < 0)
                    {
                        portraitId = Random.Range(0, m_Portraits[i].m_SpritesRef.Length);
                    }
                    string spriteRef = m_Portraits[i].m_SpritesRef[portraitId].m_DeploySpriteRef;
                    return Resources.Load<Sprite>(spriteRef);
                }
            }
            return null;
        }

        /// <summary>
        /// Same lookup as the deploy version, but loads the reward sprite reference instead.
        /// </summary>
        public Sprite GetRewardSpriteData(int prefabId, ref int portraitId)
        {
            for (int i = 0; i < m_Portraits.Length; i++)
            {
                if (m_Portraits[i].m_PrefabId == prefabId)
                {
                    if (portraitId < 0)
                    {
                        portraitId = Random.Range(0, m_Portraits[i].m_SpritesRef.Length);
                    }
                    string spriteRef = m_Portraits[i].m_SpritesRef[portraitId].m_RewardSpriteRef;
                    return Resources.Load<Sprite>(spriteRef);
                }
            }
            return null;
        }
    }
}
