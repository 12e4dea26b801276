/*
 * Thin wrappers that forward info, warning and error messages to Unity's Debug log.
 */
namespace UnityEngine
{
	public static class Debugging
	{
		public static void Info(string message)
		{
			Debug.Log(message);
		}

		public static void Warning(string message)
		{
			Debug.LogWarning(message);
		}

		public static void Error(string message)
		{
			Debug.LogError(message);
		}
	}
}
