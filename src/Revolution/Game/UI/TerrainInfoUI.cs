/*
 * Fills the terrain panel in one of two modes. Show turns on the tile stats and writes the attack,
 * move and defence modifiers, each with a coloured arrow. ShowUnitRange turns the stats off and
 * fills the action buttons from the interaction's action list. ShowUnitTileInteraction adds the
 * single Move or Eject button after Show. Init must be called first so every button has the combat
 * UI controller, and the optional animation component is fetched on enable.
 */
using System;
using System.Collections.Generic;
using Revolution.Game.Map;
using UnityEngine;
using UnityEngine.UI;

namespace Revolution.Game.UI
{
    public class TerrainInfoUI : MonoBehaviour
    {
        [Header("Arrow References")]
        [SerializeField] Image m_ArrowImageAttack;
        [SerializeField] Image m_ArrowImageMove;
        [SerializeField] Image m_ArrowImageDefence;
        [SerializeField] Image m_SpriteTileType;

        [Header("Arrow Colors")]
        [SerializeField] Color m_UpColor;
        [SerializeField] Color m_DownColor;
        [SerializeField] Color m_NeutralColor;

        public TMPro.TextMeshProUGUI m_UnitAttack;
        public TMPro.TextMeshProUGUI m_UnitMoviment;
        public TMPro.TextMeshProUGUI m_UnitDefence;

        [Space]

        [SerializeField] ButtonActionInfoComponent[] m_BtnActions;

        [SerializeField] GameObject m_SPRTileBox;
        [SerializeField] GameObject m_UIStats;

        [Space]

        [SerializeField] ButtonActionInfoComponent m_MoveAction;

        TileInfoUIAnimation m_Animation;

        /// <summary>
        /// The animation component is cached the first time the panel is enabled. Without one, the
        /// panel simply skips animating.
        /// </summary>
        private void OnEnable()
        {
            if (m_Animation == null)
            {
                m_Animation = GetComponent<TileInfoUIAnimation>();
            }
        }

        public void Init(CombatUIController combatUIController)
        {
            for (int i = 0; i < m_BtnActions.Length; i++)
            {
                m_BtnActions[i].Init(combatUIController);
            }
            m_MoveAction.Init(combatUIController);
        }

        public void Show(TileController tile, InteractionData data)
        {
            gameObject.SetActive(true);

            ActiveTileStats(true);

            // The tile type sprite is set only when the image is assigned and the tile has data,
            // but the stats are written either way.
            if (m_SpriteTileType != null && tile.m_TileInfo.m_Data != null)
            {
                m_SpriteTileType.sprite = tile.m_TileInfo.m_Data.m_SpriteType;
            }

            SetValues(m_UnitAttack, m_ArrowImageAttack, (int)tile.m_TileInfo.m_ModifierSet.m_Attack);
            // The movement shown is the modifier minus the tile's move cost. For example, a
            // modifier of 1 with a cost of 2 gives -1, which displays as "1" with a down arrow.
            SetValues(m_UnitMoviment, m_ArrowImageMove, (int)(tile.m_TileInfo.m_ModifierSet.m_Move - tile.m_TileInfo.m_MoveCost));
            SetValues(m_UnitDefence, m_ArrowImageDefence, (int)tile.m_TileInfo.m_ModifierSet.m_Defense);

            if (m_Animation)
            {
                m_Animation.Animate(AnimationType.All);
            }
        }

        /// <summary>
        /// The text always shows the absolute value, and the sign is carried by colour and arrow.
        /// Positive uses the up colour with no rotation, negative uses the down colour with the
        /// arrow turned 180 degrees, and zero uses the neutral colour with no rotation. For
        /// example, -2 shows "2" in the down colour with a flipped arrow.
        /// </summary>
        private void SetValues(TMPro.TextMeshProUGUI text, Image image, int value)
        {
            text.text = Math.Abs(value).ToString();
            if (value > 0)
            {
                SetUp(text, image, value);
            }
            else if (value < 0)
            {
                SetDown(text, image, value);
            }
            else
            {
                SetNeutral(text, image, value);
            }
        }

        private void SetDown(TMPro.TextMeshProUGUI text, Image image, int value)
        {
            image.color = m_DownColor;
            text.color = m_DownColor;
            image.rectTransform.rotation = Quaternion.Euler(0f, 0f, 180f);
        }

        private void SetUp(TMPro.TextMeshProUGUI text, Image image, int value)
        {
            image.color = m_UpColor;
            text.color = m_UpColor;
            image.rectTransform.rotation = Quaternion.identity;
        }

        private void SetNeutral(TMPro.TextMeshProUGUI text, Image image, int value)
        {
            image.color = m_NeutralColor;
            text.color = m_NeutralColor;
            image.rectTransform.rotation = Quaternion.identity;
        }

        /// <summary>
        /// The action buttons are deactivated as well as the panel, so none of them survive into
        /// the next view.
        /// </summary>
        public void Hide()
        {
            gameObject.SetActive(false);
            SetActiveButtons(false);
        }

        private void SetActiveButtons(bool active)
        {
            for (int i = 0; i < m_BtnActions.Length; i++)
            {
                if (m_BtnActions[i])
                    m_BtnActions[i].gameObject.SetActive(active);
            }
        }

        /// <summary>
        /// Move takes precedence over Eject when both are present. If neither is present, the
        /// button is hidden again.
        /// </summary>
        public void ShowUnitTileInteraction(InteractionData interactionData)
        {
            m_MoveAction.gameObject.SetActive(true);

            if (interactionData.HasMove())
            {
                m_MoveAction.AddAction(interactionData.m_MoveType, interactionData);
                string term = GameRules.FormatStrActionName(interactionData.m_MoveType);
                m_MoveAction.SetButtonLocalize(term);
            }
            else if (interactionData.HasEject())
            {
                m_MoveAction.AddAction(interactionData.m_EjectType, interactionData);
                string term = GameRules.FormatStrActionName(interactionData.m_EjectType);
                m_MoveAction.SetButtonLocalize(term);
            }
            else
            {
                m_MoveAction.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Button i is paired with action i, so the action count must not exceed
        /// m_BtnActions.Length. A button is filled only when it is assigned and its Enable call
        /// accepts the action.
        /// </summary>
        public void ShowUnitRange(InteractionData interactionData)
        {
            gameObject.SetActive(true);

            ActiveTileStats(false);

            List<Type> actionList = interactionData.m_Actions;
            for (int i = 0; i < actionList.Count; i++)
            {
                ButtonActionInfoComponent currentButton = m_BtnActions[i];
                if (currentButton && currentButton.Enable(actionList[i], interactionData))
                {
                    currentButton.AddAction(actionList[i], interactionData);
                    string term = GameRules.FormatStrActionName(actionList[i]);
                    currentButton.SetButtonLocalize(term);
                }
            }

            if (m_Animation)
            {
                m_Animation.Animate(AnimationType.Journal);
            }
        }

        /// <summary>
        /// The move button is always turned off here, so both Show and ShowUnitRange start without
        /// it.
        /// </summary>
        private void ActiveTileStats(bool active)
        {
            m_MoveAction.gameObject.SetActive(false);
            m_SPRTileBox.SetActive(active);
            m_UIStats.SetActive(active);
        }
    }
}
