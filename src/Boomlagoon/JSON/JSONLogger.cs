/*
 * Sends the JSON library's messages to the Unity console, logging errors as warnings.
 */
using UnityEngine;

namespace Boomlagoon.JSON
{
	internal static class JSONLogger
	{
		public static void Log(string str)
		{
			Debug.Log(str);
		}

		public static void Error(string str)
		{
			Debug.LogWarning(str);
		}
	}
}
