/*
 * In debug builds, installs itself as Unity's log handler. Each message and exception goes to the
 * handler that was installed before, and is also kept in lists for inspection. A second instance
 * destroys its own object, so the first one stays as Instance. In other builds Awake returns at
 * once, leaving Instance unset and capturing nothing.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class RaytraceLogger : MonoBehaviour, ILogHandler
{
    private static ILogHandler _defaultLogHandler;

    public static RaytraceLogger Instance { get; private set; }

    public List<LogMessage> LogMessages = new List<LogMessage>();
    public List<System.Exception> Exceptions = new List<System.Exception>();

    private void Awake()
    {
        if (!Debug.isDebugBuild) return;

        if (Instance && Instance != this)
        {
            Destroy(gameObject);
            return;
        }
        gameObject.SetActive(true);
        Instance = this;


        // The previous handler is saved before replacement so every call below can still reach the
        // normal console output.
        _defaultLogHandler = Debug.logger.logHandler;
        Debug.logger.logHandler = this;

        Debug.Log("Raytrace Logger Initialized");
    }

    public void DebugCall()
    {
    }

    public LogMessage[] ErrorsOnly
    {
        get { return Filter(LogType.Error); }
    }

    public LogMessage[] AssertsOnly
    {
        get { return Filter(LogType.Assert); }
    }

    public LogMessage[] WarningsOnly
    {
        get { return Filter(LogType.Warning); }
    }

    public LogMessage[] LogOnly
    {
        get { return Filter(LogType.Log); }
    }

    public LogMessage[] ExceptionOnly
    {
        get { return Filter(LogType.Exception); }
    }

    private LogMessage[] Filter(LogType type)
    {
        return LogMessages.Where(m => m.LogType == type).ToArray();
    }

    public void LogFormat(LogType logType, Object context, string format, params object[] args)
    {
        if (_defaultLogHandler != null)
            _defaultLogHandler.LogFormat(logType, context, format, args);

        // Stores the unformatted string with its arguments; the filter properties above select
        // from this list by LogType.
        LogMessages.Add(new LogMessage(logType, context, format, args));
        switch (logType)
        {
            case LogType.Error:
                break;
            case LogType.Assert:
                break;
            case LogType.Warning:
                break;
            case LogType.Log:
                break;
            case LogType.Exception:
                break;
        }
    }

    public void LogException(System.Exception exception, Object context)
    {
        if (_defaultLogHandler != null)
            _defaultLogHandler.LogException(exception, context);

        // Exceptions go only to this separate list, so ExceptionOnly returns just the messages
        // logged with LogType.Exception through LogFormat.
        Exceptions.Add(exception);
    }
}
