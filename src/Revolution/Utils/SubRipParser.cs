/*
 * Reads a subtitle script into SubtitleLine blocks separated by blank lines. A line containing
 * square brackets is a header: it sets the speaker and, after a '/', a brace-wrapped,
 * comma-separated list of listeners. Any other line is appended to the current block's text. For
 * example, "[Ana]/{Ben, Cy}" followed by "Hi" and a blank line yields speaker "Ana", listeners
 * "Ben" and "Cy", and text "Hi".
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace Revolution.Utils
{
    public class SubRipParser
    {
        public class SubtitleLine
        {
            public string m_Subtitle;
            public string m_CharacterName;
            public string[] m_CharactersListeners;
            public SubtitleLine()
            {
            }

            public SubtitleLine(string title, string characterName, string[] listeners)
            {
                this.m_Subtitle = title;
                this.m_CharacterName = characterName;
                this.m_CharactersListeners = listeners;
            }
        }

        private static string regexMacthName = "\\[.*\\]";
        private static string regexReplaceName = "\\[|\\]";
        private static string regexReplaceNames = "\\{|\\}";
        private static char regexSplitNameCharacter = ',';
        private static char regexSplitNamesCharacter = '/';

        public SubRipParser()
        {
        }

        public static List<SubtitleLine> Parse(string text)
        {
            List<SubtitleLine> subtitles = new List<SubtitleLine>();
            using (StringReader stringReader = new StringReader(text))
            {
                string line;
                var sub = new SubtitleLine();
                while ((line = stringReader.ReadLine()) != null)
                {
                    line = line.Trim();
                    var m = Regex.Match(line, regexMacthName);
                    if (m.Success)
                    {
                        // The whole header line is split on '/', so brackets are stripped from the
                        // first piece only, and any pieces after the second are ignored.
                        string[] names = line.Split(new char[] { regexSplitNamesCharacter });
                        sub.m_CharacterName = Regex.Replace(names[0], regexReplaceName, string.Empty);
                        if (names.Length > 1)
                        {
                            names[1] = Regex.Replace(names[1], regexReplaceNames, string.Empty);
                            string[] listeners = names[1].Split(new char[] { regexSplitNameCharacter });
                            // "{}" leaves a single empty entry, which is stored as no listeners; a
                            // header without '/' leaves the listeners unchanged.
                            if (listeners.Length <= 1 && string.IsNullOrEmpty(listeners[0]))
                            {
                                sub.m_CharactersListeners = null;
                            }
                            else
                            {
                                sub.m_CharactersListeners = new string[listeners.Length];
                                for (int i = 0; i < listeners.Length; i++)
                                {
                                    sub.m_CharactersListeners[i] = listeners[i].Trim();
                                }
                            }
                        }
                    }
                    else
                    {
                        // Lines are joined with no separator, so "Hello" followed by "there" gives
                        // "Hellothere".
                        sub.m_Subtitle += line;
                    }
                    if (line.Equals(string.Empty))
                    {
                        if (string.IsNullOrEmpty(sub.m_Subtitle))
                        {
                            // A blank line before any text keeps the same block. A header followed
                            // by blank lines therefore still applies to the next text, and
                            // repeated blank lines add no empty entries.
                            continue;
                        }
                        subtitles.Add(sub);
                        sub = new SubtitleLine();
                    }
                }
                // Keeps the last block when the text does not end with a blank line.
                if (!string.IsNullOrEmpty(sub.m_Subtitle))
                {
                    subtitles.Add(sub);
                }
            }
            return subtitles;
        }
    }
}
