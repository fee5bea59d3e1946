using System;
using TortaRia.Core;
using TortaRia.Core.Messaging;
using TortaRia.Core.Messaging.EventSystem;
using DG.Tweening;
using I2.Loc;
using Revolution.Game.Messaging;
using Revolution.Game.Unit;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;


namespace Revolution.Game.UI
{
    /// <summary>
    /// Action button that slides into place and, when clicked, dispatches the selected action.
    /// </summary>
    public class ButtonActionInfoComponent : MonoBehaviour
    {
        //it matters if it's teh button to do stuff the button for the pilot or for both
        public ButtonActionType m_ButtonActionType;

        /// <summary>
        /// Buttons for actions 
        /// </summary>
        [SerializeField]
        private Button m_BtnAction;

        /// <summary>
        /// buttons for translation
        /// </summary>
        private Localize m_Loc;

        /// <summary>
        /// final position of the buttons
        /// </summary>

        private Vector3 m_FinalPos;

        /// <summary>
        /// there  are 3 component to teh button
        /// </summary>
        [SerializeField]
        private Image m_FlipbookLighting;
        [SerializeField]
        private Image m_Neon;
        [SerializeField]
        private Image m_Bloom;

        private CombatUIController m_CombatUIController;

        /// <summary>
        /// de deplacement
        /// </summary>
        public float m_XOffset = 100;

        /// <summary>
        /// delai
        /// </summary>
        public float m_Delays = 0.1f;

        /// <summary>
        /// duration
        /// </summary>
        public float m_Duration = 0.3f;
        public void Init(CombatUIController combatUIController)
        {
            m_CombatUIController = combatUIController;

        }
        void OnEnable()
        {
            if (m_Loc == null)
            {
                m_Loc = GetComponentInChildren<Localize>(true);
            }

            // The rest position is taken from the first enable, while the button's local position
            // is not zero.
            if (m_FinalPos == Vector3.zero)
            {
                m_FinalPos = m_BtnAction.transform.localPosition;
            }
        }
        /// <summary>
        /// Shapes of the buttons with the right color
        /// </summary>
        public void SetColor(Color color)
        {
            m_FlipbookLighting.color = color;
            m_Bloom.color = color;
            m_Neon.color = color;
        }
        /// <summary>
        /// AddAction use to add action on button
        /// </summary>
        public void AddAction(Type actionType, InteractionData data)
        {
            if (actionType != null)
            {
                Color color = m_CombatUIController.GetBackgroundActionColor(actionType);
                SetColor(color);
                // Earlier listeners are removed so each click dispatches only the latest action.
                m_BtnAction.onClick.RemoveAllListeners();

                m_BtnAction.onClick.AddListener(() =>
                {
                    // The pilot flag is set on the shared data at click time, from this button's
                    // type, before the action event is sent.
                    data.m_IsHitPilot = m_ButtonActionType == ButtonActionType.OnlyAttackAction;
                    MessagingManager.Instance.DispatchEvent("GamePlay", CombatEvent.PERFORM_ACTION_SELECT, new SimpleEvent(actionType));
                });

                Sequence seq = DOTween.Sequence();
                // The button starts m_XOffset to the right of a point 10 units left of rest,
                // slides there, then settles 10 units right to rest; with defaults that is 90
                // units right of rest, 0.3 s plus 0.1 s, each after a 0.1 s delay.
                Vector3 newFinalPos = m_FinalPos - new Vector3(10, 0, 0);
                m_BtnAction.transform.localPosition = newFinalPos + new Vector3(m_XOffset, 0, 0);
                seq.Append(m_BtnAction.transform.DOLocalMove(newFinalPos, m_Duration, true).SetEase(Ease.OutCirc).SetDelay(m_Delays));
                seq.Append(m_BtnAction.transform.DOLocalMove(newFinalPos + new Vector3(10, 0, 0), 0.1f, true).SetEase(Ease.InCirc).SetDelay(m_Delays));
                // If the tween is killed early, the button is snapped back to its rest position.
                seq.OnKill(() =>
                {
                    m_BtnAction.transform.localPosition = m_FinalPos;
                });
            }
        }

        /// <summary>
        /// logic of translation of button
        /// </summary>
        /// <param name="key"></param> unique key corresponding to the key of the language files
        public void SetButtonLocalize(string key)
        {
            if (m_Loc == null)
            {
                m_Loc = GetComponentInChildren<Localize>(true);
            }
            m_Loc.SetTerm(key);
        }

        /// <summary>
        /// boolean that sets  weather or not we could use the button
        /// button will depend on what actionType it is looking for (attack or not)
        /// </summary>
        /// <returns></returns>
        public bool Enable(Type actionType, InteractionData data)
        {
            if (m_ButtonActionType == ButtonActionType.AllActions ||
                (m_ButtonActionType == ButtonActionType.OnlyAttackAction && actionType == data.m_AttackType))
            {
                gameObject.SetActive(true);
                return true;
            }
            else
            {
                gameObject.SetActive(false);
                return false;
            }


        }

    }


}
