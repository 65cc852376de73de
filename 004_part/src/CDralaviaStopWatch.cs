/// <summary>
/// Performance counter / time measurement.
/// 
/// Usage:
/// Init() --> Start("Doit") --> ... --> Stop("Doit") --> ... --> Start("Doit")  --> Stop("Doit") --> DeInit()
/// </summary>
public class CDralaviaStopWatch
{
	/// <summary>
	/// The constructor does nothing; all other members are static.
	/// </summary>
	public CDralaviaStopWatch() 
	{
	}

	/// <summary>
	/// Init and every other static member here have empty bodies, so the documented Init, Start,
	/// Stop, DeInit sequence keeps no timers and writes no output.
	/// </summary>
	public static void Init() 
	{
	}

	public static void DeInit() 
	{
	}

	public static void Start(string _StopWatchName) 
	{
	}

	public static void Stop(string _StopWatchName) 
	{
	}

	public static void StopAndRemove(string _StopWatchName) 
	{
	}

	public static bool StopTimeout(string _StopWatchName, int _TimeOutMillis) 
	{
		// Returns false for any name and timeout.
		return false;
	}

	public static void StopNoResetNoOutput(string _StopWatchName) 
	{
	}

	public static void Reset(string _StopWatchName) 
	{
	}

	public static void ResetAndStart(string _StopWatchName) 
	{
	}

	public static void ShowAll() 
	{
	}

	public static void RemoveAll() 
	{
	}
}
