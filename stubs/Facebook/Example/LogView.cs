// Stand-in for the Facebook SDK's example log view (Facebook.Unity.Example.LogView): keeps the
// lines added (readable in LogView.Lines) and writes each to Debug.Log.
using System.Collections.Generic;
using UnityEngine;

namespace Facebook.Unity.Example
{
    public static class LogView
    {
        private static readonly List<string> m_Lines = new List<string>();

        static LogView()
        {
            EngineLoop.OnReset += () => m_Lines.Clear();
        }

        public static IReadOnlyList<string> Lines
        {
            get { return m_Lines; }
        }

        public static void AddLog(string log)
        {
            m_Lines.Add(log);
            Debug.Log(log);
        }
    }
}
