/*
 * Slides a journal panel and an info panel in from the right with DOTween. The first enable
 * records each panel's resting local position. Animate pushes both panels right by their offsets
 * and tweens the chosen ones back. Killing the sequence snaps both panels to rest.
 */
namespace Revolution.Game.UI
{
    using DG.Tweening;
    using UnityEngine;

    public class TileInfoUIAnimation : MonoBehaviour
    {
        public RectTransform m_Jornal;
        public RectTransform m_Info;

        public float m_JormalOffSet = 250f;
        public float m_InfoOffSet = 300f;

        public float m_Duration = 0.25f;

        private Vector3 m_JournalFinalPos;
        private Vector3 m_InfoFinalPos;

        private void OnEnable()
        {
            // Zero means the position is not yet recorded, so each rest position is captured only
            // once. A panel resting exactly at the origin is read again on every enable.
            if (m_JournalFinalPos == Vector3.zero)
            {
                m_JournalFinalPos = m_Jornal.localPosition;
            }

            if (m_InfoFinalPos == Vector3.zero)
            {
                m_InfoFinalPos = m_Info.localPosition;
            }
        }

        public void Animate(AnimationType animationType)
        {
            // Example: a rest x of 100 and an offset of 250 start the journal at 350, and it moves
            // back to 100 over 0.25 seconds.
            m_Jornal.localPosition = m_JournalFinalPos + new Vector3(m_JormalOffSet, 0);
            m_Info.localPosition = m_InfoFinalPos + new Vector3(m_InfoOffSet, 0);

            var sequence = DOTween.Sequence();

            if (animationType == AnimationType.Journal)
            {
                // The snapping flag rounds the tweened values to whole numbers.
                sequence.Append(m_Jornal.DOLocalMove(m_JournalFinalPos, m_Duration, true).SetEase(Ease.OutCirc));
            }
            else if (animationType == AnimationType.Infos)
            {
                sequence.Append(m_Info.DOLocalMove(m_InfoFinalPos, m_Duration, true).SetEase(Ease.OutCirc));
            }
            else if (animationType == AnimationType.All)
            {
                sequence.Append(m_Jornal.DOLocalMove(m_JournalFinalPos, m_Duration, true).SetEase(Ease.OutCirc));
                // Join with a 0.1 second delay starts the info panel shortly after the journal, in
                // the same step of the sequence.
                sequence.Join(m_Info.DOLocalMove(m_InfoFinalPos, m_Duration, true).SetEase(Ease.OutCirc).SetDelay(0.1f));
            }

            sequence.OnKill(() =>
            {
                m_Jornal.localPosition = m_JournalFinalPos;
                m_Info.localPosition = m_InfoFinalPos;
            });
        }
    }
}
