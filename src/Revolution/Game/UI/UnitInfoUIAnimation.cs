/*
 * Slides up to three unit info panels in from the right with DOTween: the journal first, then the
 * base and detail panels 0.1 seconds later. Rest positions are recorded on enable. Animate pushes
 * each panel right by its offset and tweens it back. Killing the sequence snaps every panel to
 * rest. The base and detail panels are optional and are skipped when they are not assigned.
 */
namespace Revolution.Game.UI
{
    using DG.Tweening;
    using UnityEngine;

    public class UnitInfoUIAnimation : MonoBehaviour
    {
        public RectTransform m_Jornal;
        public RectTransform m_BaseInfo;
        public RectTransform m_DetailInfo;

        private Vector3 m_DetailFinalPos;
        private Vector3 m_BaseFinalPos;
        private Vector3 m_JournalFinalPos;

        public float m_BaseOffSet = 250f;
        public float m_DetailOffSet = 250f;
        public float m_JormalOffSet = 250f;

        public float m_Duration = 0.25f;

        private void OnEnable()
        {
            // Unity's bool conversion on objects is false for a reference that is unassigned or
            // destroyed. A zero vector means the rest position is not yet captured.
            if (m_Jornal)
            {
                if (m_JournalFinalPos == Vector3.zero)
                {
                    m_JournalFinalPos = m_Jornal.localPosition;
                }
            }

            if (m_BaseInfo)
            {
                if (m_BaseFinalPos == Vector3.zero)
                {
                    m_BaseFinalPos = m_BaseInfo.localPosition;
                }
            }

            if (m_DetailInfo)
            {
                if (m_DetailFinalPos == Vector3.zero)
                {
                    m_DetailFinalPos = m_DetailInfo.localPosition;
                }
            }
        }

        public void Animate()
        {
            if (m_Jornal)
            {
                m_Jornal.localPosition = m_JournalFinalPos + new Vector3(m_JormalOffSet, 0);
            }

            if (m_BaseInfo)
            {
                // Example: a rest x of 40 with the default 250 offset starts the base panel at
                // 290, and it tweens back to 40 over m_Duration.
                m_BaseInfo.localPosition = m_BaseFinalPos + new Vector3(m_BaseOffSet, 0);
            }

            if (m_DetailInfo)
            {
                m_DetailInfo.localPosition = m_DetailFinalPos + new Vector3(m_DetailOffSet, 0);
            }


            var sequence = DOTween.Sequence();

            // Append places the journal tween at time zero. The Joins below run alongside it, each
            // delayed by 0.1 seconds.
            sequence.Append(m_Jornal.DOLocalMove(m_JournalFinalPos, m_Duration, true).SetEase(Ease.OutCirc));

            if (m_BaseInfo)
            {
                sequence.Join(m_BaseInfo.DOLocalMove(m_BaseFinalPos, m_Duration, true).SetEase(Ease.OutCirc).SetDelay(0.1f));
            }

            if (m_DetailInfo)
            {
                sequence.Join(m_DetailInfo.DOLocalMove(m_DetailFinalPos, m_Duration, true).SetEase(Ease.OutCirc).SetDelay(0.1f));
            }

            sequence.OnKill(() =>
            {
                m_Jornal.localPosition = m_JournalFinalPos;

                if (m_BaseInfo)
                {
                    m_BaseInfo.localPosition = m_BaseFinalPos;
                }

                if (m_DetailInfo)
                {
                    m_DetailInfo.localPosition = m_DetailFinalPos;
                }
            });

        }
    }
}
