/*
 * Filters each message by level and type, notifies registered listeners, then writes warnings and
 * errors to Unity's log in the editor or on iOS, or to standard output elsewhere. Only the
 * three-argument Log produces output, either when called directly or through the LogError
 * overloads. Assert throws on a false condition. Listener registration is synchronized on the
 * type.
 */
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Collections.Generic;

public class CDralaviaDebug
{
    public delegate void OnLogDelegate(object obj, CDralaviaLogType logType, CDralaviaLogLevel logLevel);

    /// <summary>
    /// Each level maps to an OR of allowed type flags, and Log drops a message when the bitwise AND
    /// is zero, so removing Sound from the Warning entry silences Sound warnings only. A level
    /// missing from this dictionary makes the indexer throw KeyNotFoundException.
    /// </summary>
    public static Dictionary<CDralaviaLogLevel, CDralaviaLogType> LogFilter = new Dictionary<CDralaviaLogLevel, CDralaviaLogType>() {
        { CDralaviaLogLevel.Debug,   CDralaviaLogType.Default | CDralaviaLogType.Editor | CDralaviaLogType.GUI | CDralaviaLogType.Communication | CDralaviaLogType.Sound | CDralaviaLogType.Match | CDralaviaLogType.AI | CDralaviaLogType.Facebook | CDralaviaLogType.IO | CDralaviaLogType.Logic | CDralaviaLogType.Mail | CDralaviaLogType.AssetProcessor| CDralaviaLogType.Memory | CDralaviaLogType.Tk2d | CDralaviaLogType.Entity  },
        { CDralaviaLogLevel.Warning, CDralaviaLogType.Default | CDralaviaLogType.Editor | CDralaviaLogType.GUI | CDralaviaLogType.Communication | CDralaviaLogType.Sound | CDralaviaLogType.Match | CDralaviaLogType.AI | CDralaviaLogType.Facebook | CDralaviaLogType.IO | CDralaviaLogType.Logic | CDralaviaLogType.Mail | CDralaviaLogType.AssetProcessor | CDralaviaLogType.Memory | CDralaviaLogType.Tk2d | CDralaviaLogType.Entity },
        { CDralaviaLogLevel.Error,   CDralaviaLogType.Default | CDralaviaLogType.Editor | CDralaviaLogType.GUI | CDralaviaLogType.Communication | CDralaviaLogType.Sound | CDralaviaLogType.Match | CDralaviaLogType.AI | CDralaviaLogType.Facebook | CDralaviaLogType.IO | CDralaviaLogType.Logic | CDralaviaLogType.Mail | CDralaviaLogType.AssetProcessor | CDralaviaLogType.Memory | CDralaviaLogType.Tk2d | CDralaviaLogType.Entity },
    };

    private static event OnLogDelegate OnLogEvent = null;
	
	/// <summary>
	/// Listeners are called after the filter but before the output choice, so they also see levels
	/// that are neither Warning nor Error, which write nothing here.
	/// </summary>
	public static void Log( object _Obj, CDralaviaLogType type, CDralaviaLogLevel level )
	{
        // check filter
        if ( (CDralaviaDebug.LogFilter[level] & type) == 0 )
            return;
        // notify listeners
        if ( OnLogEvent != null )
            OnLogEvent( _Obj, type, level );

        // The type name is left-aligned in a 15-character field, giving "[IO             ] text".
        // A null _Obj throws NullReferenceException here.
        String s = String.Format("[{0,-15}] {1}", type, _Obj.ToString());

        // Levels are tested as flags, and Warning is checked first, so a value carrying both bits
        // is logged as a warning.
        if ((level & CDralaviaLogLevel.Warning) == CDralaviaLogLevel.Warning)
        {
            if (CDralaviaAppInfo.IsInEditor() || UnityEngine.Application.platform == UnityEngine.RuntimePlatform.IPhonePlayer)
            {
                UnityEngine.Debug.LogWarning( s );
            }
            else
            {
                System.Console.Out.WriteLine("WARNING: " + s);
            }
        }
        else if ((level & CDralaviaLogLevel.Error) == CDralaviaLogLevel.Error)
        {
            if (CDralaviaAppInfo.IsInEditor() || UnityEngine.Application.platform == UnityEngine.RuntimePlatform.IPhonePlayer)
            {
                UnityEngine.Debug.LogError( s );
            }
            else
            {
                System.Console.Out.WriteLine("ERROR: " + s);
            }
        }
	}
	
	public static void Log( object _Obj, CDralaviaLogType type )
	{
	}

    public static void Log(object _Obj)
	{
	}

	public static void LogError( object _Obj, CDralaviaLogType type )
	{
		Log( _Obj, type, CDralaviaLogLevel.Error );
	}
	
    public static void LogError(object _Obj)
	{
		Log( _Obj, CDralaviaLogType.Default, CDralaviaLogLevel.Error );
	}
	
	public static void LogWarning( object _Obj, CDralaviaLogType type )
	{
	}
	
    public static void LogWarning(object _Obj)
	{
	}
	
	public static void LogInfo( object _Obj, CDralaviaLogType type )
	{
	}
	
    public static void LogInfo(object _Obj )
	{
	}
	
	public static void LogFatal( object _Obj, CDralaviaLogType type )
	{
	}
	
    public static void LogFatal(object _Obj)
	{
	}

	public static void Assert( bool condition, string message )
	{
		if( !condition )
		{
			// An empty or null message is replaced by a fixed text, so the exception message
			// always says something after the prefix.
			throw new AssertionFailedException( "Assertion failed: " +
				( !string.IsNullOrEmpty( message ) ? message : "No detail message was given" )
			);
		}
	}
	
	public static void Assert( bool condition )
	{
		Assert( condition, string.Empty );
	}

    /// <summary>
    /// Removing before adding keeps a delegate registered at most once, however often this is
    /// called with it.
    /// </summary>
    [MethodImpl(MethodImplOptions.Synchronized)]
	public static void AddLogEvent( OnLogDelegate _LogDelegate  )
	{
		OnLogEvent -= _LogDelegate;
		OnLogEvent += _LogDelegate;
	}
	
    [MethodImpl(MethodImplOptions.Synchronized)]
	public static void RemoveLogEvent( OnLogDelegate _LogDelegate )
	{
		OnLogEvent -= _LogDelegate;
	}
}
