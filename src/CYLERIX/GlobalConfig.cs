using System.IO;
using UnityEngine;

namespace CYLERIX
{
	public static class GlobalConfig
	{
		/// <summary>
		/// The server's address, read from host.txt in the data folder at each use.
		/// </summary>
		public static string HOST
		{
			get { return File.ReadAllText(Application.dataPath + "/host.txt").Trim(); }
		}

		public static string PRESETS_DIR
		{
			get { return Application.persistentDataPath + "/presets"; }
		}
	}
}
