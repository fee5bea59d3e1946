/*
 * Gives the AI a static logging hook: Start stores the streaming assets path in a static field,
 * and Debug receives the trace lines that decision and consideration scoring write.
 */
using System.IO;
using UnityEngine;

namespace Revolution.Game.AI
{
	public class AIDebug : MonoBehaviour
	{
		private static string m_Path = string.Empty;

		private static StreamWriter m_CurrentFile;

		private void Start()
		{
			m_Path = Application.streamingAssetsPath;
		}

		public void ClearFile()
		{
		}

		private void DeleteAllTxtFiles()
		{
		}

		public static void Debug(string log)
		{
		}
	}
}
