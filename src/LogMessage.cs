/*
 * Holds a log entry's type, context, format string and arguments, stamped with UTC creation time.
 */
using System;
using UnityEngine;

[Serializable]
public class LogMessage
{
    public LogMessage(LogType logType, UnityEngine.Object context, string format, params object[] args)
    {
        LogType = logType;
        Context = context;
        Format = format;
        FormatArgs = args;
        TimeStampUtc = DateTime.UtcNow;
    }

    public string Text
    {
        // Formats on every read. String.Format throws when the format references more arguments
        // than were given.
        get { return string.Format(Format, FormatArgs); }
    }

    public LogType LogType;
    public DateTime TimeStampUtc;
    public UnityEngine.Object Context;
    public string Format;
    public object[] FormatArgs;
}
