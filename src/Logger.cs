/*
 * Keeps the latest 20 Unity log messages and their stack traces in two parallel lists, fed by
 * Application.logMessageReceived once Awake has run. It calls ReportCrash for exception logs.
 */
using System.Collections.Generic;
using UnityEngine;

public class Logger : MonoBehaviour, ILogHandler
{
	public List<string> OutputList { get; private set; }

	public List<string> CallStackList { get; private set; }

	protected void Awake()
	{
		OutputList = new List<string>();
		CallStackList = new List<string>();
		Application.logMessageReceived += HandleLog;
	}

	private void HandleLog(string logString, string stackTrace, LogType type)
	{
		// Both lists gain and drop one entry per message, so index i in each refers to the same
		// log entry.
		OutputList.Add(logString);
		if (OutputList.Count > 20)
		{
			OutputList.RemoveAt(0);
		}
		CallStackList.Add(stackTrace);
		if (CallStackList.Count > 20)
		{
			CallStackList.RemoveAt(0);
		}
		if (type == LogType.Exception)
		{
			ReportCrash();
		}
	}

	public void LogException(System.Exception exception, Object context)
	{
	}

	public void LogFormat(LogType logType, Object context, string format, params object[] args)
	{
	}

	public void ReportCrash()
	{
	}
}
