/*
 * Wraps Unity's console logging so that debug, warning and error messages appear only in the
 * editor and in development builds.
 */
using System.Diagnostics;

public static class Log
{
	/// <summary>
	/// Conditional makes the compiler drop every call, arguments included, unless DEVELOPMENT_BUILD
	/// or UNITY_EDITOR is defined, so release builds neither log nor build the message.
	/// </summary>
	[Conditional("DEVELOPMENT_BUILD"), Conditional("UNITY_EDITOR")]
	public static void Debug(object message)
	{
		UnityEngine.Debug.Log(message);
	}

	[Conditional("DEVELOPMENT_BUILD"), Conditional("UNITY_EDITOR")]
	public static void Debug(string format, params object[] args)
	{
		UnityEngine.Debug.LogFormat(format, args);
	}
	
	[Conditional("DEVELOPMENT_BUILD"), Conditional("UNITY_EDITOR")]
	public static void Warn(object message)
	{
		UnityEngine.Debug.LogWarning(message);
	}

	[Conditional("DEVELOPMENT_BUILD"), Conditional("UNITY_EDITOR")]
	public static void Warn(string format, params object[] args)
	{
		UnityEngine.Debug.LogWarningFormat(format, args);
	}
	
	[Conditional("DEVELOPMENT_BUILD"), Conditional("UNITY_EDITOR")]
	public static void Error(object message)
	{
		UnityEngine.Debug.LogError(message);
	}

	[Conditional("DEVELOPMENT_BUILD"), Conditional("UNITY_EDITOR")]
	public static void Error(string format, params object[] args)
	{
		UnityEngine.Debug.LogErrorFormat(format, args);
	}
}
