/*
 * Pairs a display string with a UIFeedbackType; the constructor sets both public fields together.
 */
using Revolution.Game.UI;

namespace Revolution.Game
{
    public struct UIFeedbackData
    {
        public string m_Value;
        public UIFeedbackType m_FeedbackType;

        public UIFeedbackData(string value, UIFeedbackType feedbackType)
        {
            m_Value = value;
            m_FeedbackType = feedbackType;
        }
    }
}
