using System;

/// <summary>
/// Log levels as bit flags, tested with &amp; in CDralaviaDebug.Log.
/// </summary>
[Flags]
public enum CDralaviaLogLevel
{
    Debug = 1 << 0,
    Warning = 1 << 1,
    Error = 1 << 2,
}
