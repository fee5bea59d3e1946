/*
 * Fills a unit detail panel. Init caches the Localize component on the name text and must run
 * before LoadData. LoadData stores the UnitInfo, clears its new-reward flag and sets the name,
 * portrait, role term and level-up stamp. When the stat texts are wired, it also fills the stats
 * and the XP bar. Compare shows per-stat differences against another unit with coloured arrows,
 * and ClearCompare hides them; optional references are skipped when unassigned.
 */
using Revolution.Game;
using Revolution.Game.Unit;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Revolution.UI.GameDeploy
{
    public class UnitDetails : MonoBehaviour
    {
        [SerializeField]
        protected TextMeshProUGUI m_UnitName;
        private I2.Loc.Localize m_LocalizedName;

        [HideInInspector]
        public UnitInfo UnitInfo { get; private set; }

        [SerializeField, Header("Detail Values")]
        protected I2.Loc.Localize m_RoleText;
        [SerializeField]
        protected TextMeshProUGUI m_CostText;
        [SerializeField]
        protected TextMeshProUGUI m_HPText;
        [SerializeField]
        protected TextMeshProUGUI m_AttackText;
        [SerializeField]
        protected TextMeshProUGUI m_DefenseText;
        [SerializeField]
        protected TextMeshProUGUI m_ReachText;
        [SerializeField]
        protected TextMeshProUGUI m_LuckText;
        [SerializeField]
        protected TextMeshProUGUI m_MoveText;

        [SerializeField, Header("Sliders")]
        protected Image m_HPSlider;
        [SerializeField]
        protected Image m_AttackSlider;
        [SerializeField]
        protected Image m_DefenseSlider;
        [SerializeField]
        protected Image m_ReachSlider;
        [SerializeField]
        protected Image m_LuckSlider;
        [SerializeField]
        protected Image m_MoveSlider;

        // Compare Values
        [SerializeField, Header("Compare Values")]
        protected TextMeshProUGUI m_CompareHPText;
        [SerializeField]
        protected TextMeshProUGUI m_CompareAttackText;
        [SerializeField]
        protected TextMeshProUGUI m_CompareDefenseText;
        [SerializeField]
        protected TextMeshProUGUI m_CompareReachText;
        [SerializeField]
        protected TextMeshProUGUI m_CompareLuckText;
        [SerializeField]
        protected TextMeshProUGUI m_CompareMoveText;

        [SerializeField, Header("Compare Arrow")]
        protected GameObject m_CompareHPArrow;
        [SerializeField]
        protected GameObject m_CompareAttackArrow;
        [SerializeField]
        protected GameObject m_CompareDefenseArrow;
        [SerializeField]
        protected GameObject m_CompareReachArrow;
        [SerializeField]
        protected GameObject m_CompareLuckArrow;
        [SerializeField]
        protected GameObject m_CompareMoveArrow;

        [SerializeField]
        protected Image m_UnitPortrait;
        [SerializeField]
        protected Image m_UnitRankSprite;
        [SerializeField]
        protected Image m_BgImage;
        [SerializeField]
        protected GameObject m_LevelUpStamp;
        [SerializeField]
        protected Image m_XPSlider;

        public virtual void Init()
        {
            m_LocalizedName = m_UnitName.GetComponent<I2.Loc.Localize>();
        }

        public virtual void LoadData(UnitInfo info, CardType cardType)
        {
            UnitInfo = info;
            // Loading the details also clears the unit's m_NewReward flag.
            UnitInfo.m_NewReward = false;

            SetName();

            Sprite sp = null;
            // Deploy and reward cards draw portraits from different sprite sets; the library may
            // also write info.m_SpritePortraitId through the ref.
            if (cardType == CardType.Deploy)
            {
                sp = GameManager.Instance.UnitLibrary.GetDeploySpriteData(
                    info.m_Data.m_PrefebId,
                    ref info.m_SpritePortraitId
                );
            }
            else
            {
                sp = GameManager.Instance.UnitLibrary.GetRewardSpriteData(
                    info.m_Data.m_PrefebId,
                    ref info.m_SpritePortraitId
                );
            }
            m_UnitPortrait.sprite = sp;

            if (m_RoleText)
            {
                // The role layer name is lowercased into the term key; a layer named Archer would
                // give UnitInfo/unit_type_archer.
                m_RoleText.SetTerm("UnitInfo/unit_type_" + GameManager.Instance.RoleLayerManager.LayerToName(UnitInfo.m_Role).ToLower());
            }

            if (m_LevelUpStamp)
            {
                m_LevelUpStamp.gameObject.SetActive(info.HasLevelUp());
            }
        
            // m_HPText acts as the switch for the whole stat block, so every other stat text and
            // the XP slider must be assigned whenever it is.
            if (m_HPText)
            {
                // Values that doesn't need to be updated in real-time

                StatusSet status = UnitInfo.GetCurrentStatusWithTalentModifiers();
                float maxXP = GameRules.XpToLevelUp(UnitInfo);

                // Values
                m_HPText.text = ((int)status.m_Hp).ToString("00");
                m_AttackText.text = ((int)status.m_Attack).ToString("00");
                m_DefenseText.text = ((int)status.m_Defense).ToString("00");
                m_ReachText.text = ((int)status.m_Reach).ToString("00");
                // Multiplying by 0.01 and then 100 leaves luck unchanged and uncast, so the format
                // rounds it: 12.6 shows as 13.
                m_LuckText.text = (status.m_Luck * 0.01f * 100).ToString("00");
                m_MoveText.text = ((int)status.m_Move).ToString("00");
                m_CostText.text = ((int)status.m_CP).ToString("00");

                // Sliders
                m_XPSlider.fillAmount = Mathf.Clamp01(UnitInfo.m_CurrentXp / maxXP);
            }
        }

        /// <summary>
        /// Reads CurrentStatus without talent modifiers, unlike the values LoadData shows, and
        /// needs LoadData to have set UnitInfo first.
        /// </summary>
        public virtual void Compare(UnitInfo other, Color upColor, Color downColor)
        {
            StatusSet myStats = UnitInfo.CurrentStatus;
            StatusSet otherStats = other.CurrentStatus;

            CompareValues(myStats.m_Attack, otherStats.m_Attack, m_CompareAttackText, m_CompareAttackArrow, upColor, downColor);
            CompareValues(myStats.m_Hp, otherStats.m_Hp, m_CompareHPText, m_CompareHPArrow, upColor, downColor);
            CompareValues(myStats.m_Defense, otherStats.m_Defense, m_CompareDefenseText, m_CompareDefenseArrow, upColor, downColor);
            CompareValues(myStats.m_Luck * 0.01F * 100.0F, otherStats.m_Luck * 0.01F * 100.0F, m_CompareLuckText, m_CompareLuckArrow, upColor, downColor);
            CompareValues(myStats.m_Move, otherStats.m_Move, m_CompareMoveText, m_CompareMoveArrow, upColor, downColor);
            CompareValues(myStats.m_Reach, otherStats.m_Reach, m_CompareReachText, m_CompareReachArrow, upColor, downColor);
        }

        /// <summary>
        /// Shows the absolute difference, rounded by "00". If the other unit is higher, the arrow
        /// turns 180° and both arrow and text take downColor. If it is lower, the arrow keeps its
        /// default rotation in upColor. Equal values hide both. Example: mine 8 and other 11 show
        /// 03 with the arrow turned.
        /// </summary>
        public void CompareValues(float myValue, float otherValue, TextMeshProUGUI text, GameObject arrow, Color upColor, Color downColor)
        {
            text.gameObject.SetActive(true);
            arrow.SetActive(true);
            text.text = Mathf.Abs(myValue - otherValue).ToString("00");

            if (otherValue > myValue)
            {
                arrow.transform.localRotation = Quaternion.Euler(0, 0, 180);
                arrow.GetComponent<Image>().color = downColor;
                text.color = downColor;
            }
            else if (otherValue < myValue)
            {
                arrow.transform.localRotation = Quaternion.identity;
                text.color = upColor;
                arrow.GetComponent<Image>().color = upColor;
            }
            else
            {
                text.gameObject.SetActive(false);
                arrow.SetActive(false);
            }
        }

        public void SetRankImage(Sprite[] sprites)
        {
            // Levels start at 1, so level 1 uses sprites[0]; the array needs at least
            // m_CurrentLevel entries.
            m_UnitRankSprite.sprite = sprites[this.UnitInfo.m_CurrentLevel - 1];
        }

        private void SetName()
        {
            // Auto units show their localized hero name. For other units the Localize component is
            // disabled so it stops setting the text. Emptiness is tested on m_Name but m_FullName
            // is shown, and an empty m_Name shows the NAME placeholder.
            if(UnitInfo.IsAuto)
            {
                m_LocalizedName.enabled = true;
                m_LocalizedName.SetTerm("UnitInfo/" + UnitInfo.m_Data.m_HeroeName);
            }
            else
            {
                m_LocalizedName.enabled = false;
                if (string.IsNullOrEmpty(UnitInfo.m_Name))
                {
                    m_UnitName.text = "NAME";
                }
                else
                {
                    m_UnitName.text = UnitInfo.m_FullName;
                }
            }
        }

        public virtual void ClearCompare()
        {
            m_CompareAttackText.gameObject.SetActive(false);
            m_CompareAttackArrow.SetActive(false);

            m_CompareHPText.gameObject.SetActive(false);
            m_CompareHPArrow.SetActive(false);

            m_CompareDefenseText.gameObject.SetActive(false);
            m_CompareDefenseArrow.SetActive(false);

            m_CompareLuckText.gameObject.SetActive(false);
            m_CompareLuckArrow.SetActive(false);

            m_CompareMoveText.gameObject.SetActive(false);
            m_CompareMoveArrow.SetActive(false);

            m_CompareReachText.gameObject.SetActive(false);
            m_CompareReachArrow.SetActive(false);
        }
    }
}
