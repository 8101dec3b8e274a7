using UnityEngine;

/// <summary>
/// Game log: formats the message and hands it to the engine's log.
/// </summary>
public static class Logger
{
	public static void Debug(string format, params object[] args)
	{
		UnityEngine.Debug.Log(Format(format, args));
	}

	public static void Warning(string format, params object[] args)
	{
		UnityEngine.Debug.LogWarning(Format(format, args));
	}

	public static void Error(string format, params object[] args)
	{
		UnityEngine.Debug.LogError(Format(format, args));
	}

	static string Format(string format, object[] args)
	{
		return args == null || args.Length == 0 ? format : string.Format(format, args);
	}
}
