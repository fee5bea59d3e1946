using System.Collections.Generic;
using I2.Loc;
using TMPro;
using UnityEngine;

/// <summary>
/// Shows a long localized text (the EULA) as several text objects, one per block of whole lines,
/// because one text mesh holds at most 65535 vertices (four per character).
/// </summary>
public class SplitText : MonoBehaviour
{
    /// <summary>
    /// Localization term of the whole text.
    /// </summary>
    [SerializeField]
    private string m_Term;
    [SerializeField]
    private TextMeshProUGUI m_TextPrefab;
    [SerializeField]
    private Transform m_Container;
    /// <summary>
    /// Most characters in one piece. A single line longer than this becomes a piece of its own.
    /// </summary>
    [SerializeField]
    private int m_MaxCharacters = 10000;

    private List<TextMeshProUGUI> m_Texts = new List<TextMeshProUGUI>();

    /// <summary>
    /// Builds the pieces in the current language, replacing the pieces of an earlier call. An
    /// unknown term builds nothing.
    /// </summary>
    public void CreateText()
    {
        foreach (TextMeshProUGUI text in m_Texts)
        {
            Destroy(text.gameObject);
        }
        m_Texts.Clear();

        string fullText = LocalizationManager.GetTermTranslation(m_Term);
        if (fullText == null)
        {
            return;
        }

        List<string> pieceLines = new List<string>();
        int pieceLength = 0;
        foreach (string line in fullText.Split('\n'))
        {
            // The line break that joins the line to the piece counts too.
            if (pieceLines.Count > 0 && pieceLength + 1 + line.Length > m_MaxCharacters)
            {
                AddText(string.Join("\n", pieceLines));
                pieceLines.Clear();
                pieceLength = 0;
            }

            pieceLength += (pieceLines.Count > 0 ? 1 : 0) + line.Length;
            pieceLines.Add(line);
        }
        AddText(string.Join("\n", pieceLines));
    }

    /// <summary>
    /// Pieces are added in order under the container, so they read top to bottom.
    /// </summary>
    private void AddText(string piece)
    {
        TextMeshProUGUI text = Instantiate(m_TextPrefab, m_Container);
        text.gameObject.SetActive(true);
        text.text = piece;
        m_Texts.Add(text);
    }
}
