/*
 * Fills the mission details panel: thumbnail, title, CP prize, goal texts, and a row of enemy unit
 * previews built from the mission's spawn data. Init must be called first. It caches the Animator,
 * collects child unit holders including inactive ones, takes the unit library, and wires confirm
 * and cancel to the given MissionSelectionUI. UpdateMissionInfo then turns each enemy spawn entry
 * into one or two unit ids, removes duplicates with a dictionary, and fills the holders in
 * dictionary order, hiding any unused holders.
 */
using System.Collections.Generic;
using Revolution.Game.Data;
using Revolution.Game.Back;
using Revolution.Game.Map;
using Revolution.Game.Unit;
using TMPro;
using UnityEngine.UI;
using UnityEngine;

namespace Revolution.Game.MissionSelection
{
    public class MissionSetupUI : MonoBehaviour
    {
        [HideInInspector]
        public Animator m_Animator;
        public Image m_MissionImage;
        public TextMeshProUGUI m_MissionCPPrize;
        public I2.Loc.Localize m_MissionTitle;
        public I2.Loc.Localize m_MainGoalName;
        public I2.Loc.Localize m_MainGoalDescription;
        MissionSetupUnitHolder[] m_MissionSetupHolder;

        UnitLibrary m_Library;

        public Button m_ButtonConfirm;
        public Button m_ButtonCancel;

        public void Init(MissionSelectionUI missionSelectionUI)
        {
            m_Animator = GetComponent<Animator>();

            m_MissionSetupHolder = this.GetComponentsInChildren<MissionSetupUnitHolder>(true);
            m_Library = GameManager.Instance.UnitLibrary;

            m_ButtonConfirm.onClick.AddListener(missionSelectionUI.ConfirmSelection);
            m_ButtonCancel.onClick.AddListener(missionSelectionUI.CancelSelection);

            for (int i = 0; i < m_MissionSetupHolder.Length; ++i)
            {
                m_MissionSetupHolder[i].Init();
            }
        }

        /// <summary>
        /// Builds the unit id from team and role and stores its preview sprite only for the first
        /// time that id appears. The team defaults to "Mountain".
        /// </summary>
        private void AddSprite(ref Dictionary<int, Sprite> unitsOnMission, string role, string team = "Mountain")
        {
            int unitId = UnitLibrary.GetUnitID(team, role);
            if (!unitsOnMission.ContainsKey(unitId))
            {
                unitsOnMission.Add(unitId, m_Library.GetPreviewSprite(unitId));
            }
        }

        internal void UpdateMissionInfo(MissionData missionData)
        {
            m_MissionImage.sprite = missionData.MissionThumb;
            m_MissionTitle.SetTerm(missionData.LevelNameLocalizeKey);
            m_MissionCPPrize.text = missionData.m_CPPrize.ToString();

            m_MainGoalName.SetTerm(missionData.m_Goal.m_GoalName);
            m_MainGoalDescription.SetTerm(missionData.m_Goal.m_GoalDescription);

            // The holders are null only before Init. In that case only the texts and image are
            // set, and the unit row and back button are skipped.
            if (m_MissionSetupHolder != null)
            {
                missionData.m_MapSpawnData.ResetRandomSetupFlags();

                EnemySpawnData[] spawnData = missionData.m_MapSpawnData.m_Enemies;
                Dictionary<int, Sprite> unitsOnMission = new Dictionary<int, Sprite>();
                for (int i = 0; i < spawnData.Length; i++)
                {
                    EnemySpawnData sd = spawnData[i];
                    string role = sd.Role;
                    string autoType = sd.AutoType;
                    // "None" means a plain unit, and Heroe snipers show the Mountain sprite. Role
                    // "Auto" shows only the auto type, under Mountain. Any other pairing shows the
                    // role sprite plus the auto type, which uses the spawn's team only for the two
                    // Oso types.
                    if (autoType.Equals("None", System.StringComparison.Ordinal))
                    {
                        if (role.Equals("Sniper", System.StringComparison.Ordinal) &&
                            sd.Team.Equals("Heroe", System.StringComparison.Ordinal))
                        {
                            AddSprite(ref unitsOnMission, role, "Mountain");
                        }
                        else
                        {
                            AddSprite(ref unitsOnMission, role, sd.Team);
                        }
                    }
                    else if(role.Equals("Auto", System.StringComparison.Ordinal)) 
                    {
                        AddSprite(ref unitsOnMission, autoType);
                    }
                    else
                    {
                        AddSprite(ref unitsOnMission, role, sd.Team);
                        if (autoType.Equals("AutoOsoBoss", System.StringComparison.Ordinal) || autoType.Equals("AutoOsoCampaign", System.StringComparison.Ordinal))
                        {
                            AddSprite(ref unitsOnMission, autoType, sd.Team);
                        }
                        else
                        {
                            AddSprite(ref unitsOnMission, autoType);
                        }
                    }
                }

                // Extra unit ids beyond the holder count are not shown. Holders left over once the
                // enumerator runs out get null, which hides their image.
                Dictionary<int, Sprite>.Enumerator it = unitsOnMission.GetEnumerator();
                for (int i = 0; i < m_MissionSetupHolder.Length; ++i)
                {
                    if (it.MoveNext())
                    {
                        m_MissionSetupHolder[i].Set(it.Current.Value);
                    }
                    else
                    {
                        m_MissionSetupHolder[i].Set(null);
                    }
                }

                // The cancel button's BackButton is registered each time the panel is filled.
                m_ButtonCancel.GetComponent<BackButton>().Register();
            }
        }

    }
}
