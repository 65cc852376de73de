/*
 * Writes the log messages delivered through CDralaviaDebug's log event to a new timestamped file
 * under Application.persistentDataPath. OnAddManager opens the file and subscribes Log.
 * OnRemoveManager unsubscribes and closes it, so Log works only between those two calls.
 */
using System;
using System.IO;
using UnityEngine;


public class CDralaviaLogFileManager : CDralaviaManagerBase
{

    private FileStream m_FileStream;
    private StreamWriter m_StreamWriter;

    public CDralaviaLogFileManager() : base()
    {
    }

    protected internal override void OnAddManager()
    {
        // The name has a one-second resolution, so a second file created within the same second
        // overwrites the first through FileMode.Create.
        var logFileName = "/log-" + DateTime.Now.ToString("yyyy-MM-dd--HH-mm-ss") + ".txt";
        m_FileStream = new FileStream(Application.persistentDataPath + logFileName, FileMode.Create, FileAccess.Write,
                FileShare.Read);
        m_StreamWriter = new StreamWriter(m_FileStream);
        CDralaviaDebug.AddLogEvent(Log);
    }

    protected internal override void OnRemoveManager()
    {
        CDralaviaDebug.RemoveLogEvent(Log);
        m_FileStream.Close();
    }

    protected internal override void OnUpdateManager(float aTimeElapsed)
    {
    }

    public void Log(object obj, CDralaviaLogType logType, CDralaviaLogLevel logLevel)
    {
        string sLogString;
        // A null message is written as just "null", without time, type or level.
        if (obj == null)
        {
            sLogString = "null";
        }
        else
        {
            // The time is left-aligned in 12 characters, the type in 15, and the level
            // right-aligned in 8, followed by the message.
            sLogString = string.Format("[{0,-12}][{1,-15}] {2, 8}: {3}",
                DateTime.Now.ToString("HH:mm:ss.ffff"), logType, logLevel, obj);
        }

        m_StreamWriter.WriteLine(sLogString);
        // Flushing after each line keeps the file current even if the application stops abruptly.
        m_StreamWriter.Flush();
    }
}
