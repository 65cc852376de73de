/*
 * Wraps the native javabridge library for file and directory work on Android. Static members pass
 * paths straight to their native entry points and return the native result unchanged. Instance
 * members manage a single open file through the integer handle m_FileIdx. Open stores the handle,
 * Read, Write, Seek and Size use it, and Close hands it back and resets it to 0, so each instance
 * holds at most one open file at a time.
 */
using System;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using UnityEngine;

/// <summary>
/// CNativeFileAccess.
/// </summary>
/// <date>22.01.13 2013
/// 	Fixed file i/o via jni interface (Android).
/// </date>
public class CNativeFileAccessAndroid
{
	#region Private data members
	//===============================
	//=       Private Data Members
	//===============================
	int m_FileIdx;
	#endregion //Private data members

	#region Jni Bridge
	//-------------------------------------------------
	//    Jni includes / private members
	//-------------------------------------------------

	[DllImport("javabridge", EntryPoint = "_OpenFile")]
	[Obfuscation(Feature = "renaming")]
	private static extern int _OpenFile(string _Filename);

	/// <summary>
	/// Open uses this instead of _OpenFile when read-write access is requested; both return the
	/// handle that Open stores in m_FileIdx.
	/// </summary>
	[DllImport("javabridge", EntryPoint = "_OpenFileForWrite")]
	[Obfuscation(Feature = "renaming")]
	private static extern int _OpenFileForWrite(string _Filename);

	[DllImport("javabridge", EntryPoint = "_CloseFile")]
	[Obfuscation(Feature = "renaming")]
	private static extern int _CloseFile(int _FileIdx);

	[DllImport("javabridge", EntryPoint = "_CheckFileExists")]
	[Obfuscation(Feature = "renaming")]
	private static extern bool _CheckFileExists(string _Filename);

	[DllImport("javabridge", EntryPoint = "_CheckDirExists")]
	[Obfuscation(Feature = "renaming")]
	private static extern bool _CheckDirExists(string _Dirname);

	[DllImport("javabridge", EntryPoint = "_CreateDirectory")]
	[Obfuscation(Feature = "renaming")]
	private static extern bool _CreateDirectory(string _Filename);

	/// <summary>
	/// The native write and read receive the caller's length and array as given; their int result
	/// is what Write and Read return.
	/// </summary>
	[DllImport("javabridge", EntryPoint = "_WriteFile")]
	[Obfuscation(Feature = "renaming")]
	private static extern int _WriteFile(int _FileIdx, int _DataLength, byte[] _Data);

	[DllImport("javabridge", EntryPoint = "_ReadFile")]
	[Obfuscation(Feature = "renaming")]
	private static extern int _ReadFile(int _FileIdx, int _DataLength, byte[] _Data);

	[DllImport("javabridge", EntryPoint = "_SeekFile")]
	[Obfuscation(Feature = "renaming")]
	private static extern bool _SeekFile(int _FileIdx, int _Offset);

	[DllImport("javabridge", EntryPoint = "_RenameFile")]
	[Obfuscation(Feature = "renaming")]
	private static extern bool _RenameFile(string _Filename, string _NewFilename);

	[DllImport("javabridge", EntryPoint = "_DeleteFile")]
	[Obfuscation(Feature = "renaming")]
	private static extern bool _DeleteFile(string _Filename);

	/// <summary>
	/// Returns the directory listing as one string, which GetDirFiles passes through unchanged.
	/// </summary>
	[DllImport("javabridge", EntryPoint = "_GetDirFiles")]
	[Obfuscation(Feature = "renaming")]
	private static extern string _GetDirFiles(string _DirName);

	//CDralaviaFileUtils class callback.
	private static AndroidJavaObject m_Plugin;

	[DllImport("javabridge", EntryPoint = "_GetBytesFree")]
	[Obfuscation(Feature = "renaming")]
	private static extern long _GetBytesFree();

	[DllImport("javabridge", EntryPoint = "_GetFileSize")]
	[Obfuscation(Feature = "renaming")]
	private static extern long _GetFileSize(string _Filename);

	[DllImport("javabridge", EntryPoint = "_GetFilesSize")]
	[Obfuscation(Feature = "renaming")]
	private static extern long _GetFilesSize(string _Dirname, string _Filter);

	[DllImport("javabridge", EntryPoint = "_FileSize")]
	[Obfuscation(Feature = "renaming")]
	private static extern long _FileSize(int _FileIdx);
	#endregion //Jni Bridge

	public static AndroidJavaObject Plugin
	{
		get { return m_Plugin; }
	}

	#region CNativeFileAccess public interface
	//===============================
	//=       public interface
	//===============================
	public bool CheckDirExists(string _Filename)
	{
		// Instance form of CheckDirExists_; each paired instance and static method reaches the
		// same native call, so either can be used with or without an open file.
		return CheckDirExists_(_Filename);
	}

	public static bool CheckDirExists_(string _Filename)
	{
		return _CheckDirExists(_Filename);
	}

	public bool CheckFileExists(string _Filename)
	{
		return CheckFileExists_(_Filename);
	}

	public static bool CheckFileExists_(string _Filename)
	{
		return _CheckFileExists(_Filename);
	}

	public bool CreateDirectory(string _DirectoryName)
	{
		return CreateDirectory_(_DirectoryName);
	}

	public static bool CreateDirectory_(string _DirectoryName)
	{
		return _CreateDirectory(_DirectoryName);
	}

	public static bool RenameFile(string _Filename, string _NewFilename)
	{
		return _RenameFile(_Filename, _NewFilename);
	}

	public static bool DeleteFile(string _Filename)
	{
		return _DeleteFile(_Filename);
	}

	public static string GetDirFiles(string _Dirname)
	{
		return _GetDirFiles(_Dirname);
	}

	public bool Open(string _Filename, bool _bReadWrite)
	{
		if (_bReadWrite)
		{
			// A true _bReadWrite selects the write-capable native open; otherwise the file is
			// opened through _OpenFile.
			m_FileIdx = _OpenFileForWrite(_Filename);
		}
		else
		{
			m_FileIdx = _OpenFile(_Filename);
		}
		CDralaviaDebug.Log("File opened... id: " + m_FileIdx);

		// A handle of 0 means the native open failed, and 0 is also the marker that Write, Read,
		// Seek, Size and Close test for no open file.
		if (m_FileIdx != 0)
		{
			return true;
		}
		return false;
	}

	public int Write(int _NumBytes, byte[] _Data)
	{
		if (m_FileIdx != 0)
		{
			int resultWritten = _WriteFile(m_FileIdx, _NumBytes, _Data);
			return resultWritten;
		}
		else
		{
			// Write, Read and Seek throw when no handle is held, for example before Open or after
			// Close.
			throw new Exception("File not opened!");
		}
	}

	public int Read(int _NumBytes, byte[] _Data)
	{
		if (m_FileIdx != 0)
		{
			int read = _ReadFile(m_FileIdx, _NumBytes, _Data);
			return read;
		}
		else
		{
			throw new Exception("File not opened!");
		}
	}

	public bool Seek(int _Offset, int _Origin)
	{
		if (m_FileIdx != 0)
		{
			return _SeekFile(m_FileIdx, _Offset);
		}
		else
		{
			throw new Exception("File not opened!");
		}
	}

	public int Close()
	{
		if (m_FileIdx != 0)
		{
			int result = _CloseFile(m_FileIdx);
			// Clearing the handle after the native close makes later Write, Read and Seek throw,
			// and makes a second Close return 0 without calling native code.
			m_FileIdx = 0;
			return result;
		}
		else
		{
			return m_FileIdx;
		}
	}

	public long Size()
	{
		if (m_FileIdx != 0)
		{
			return _FileSize(m_FileIdx);
		}
		else
		{
			// Unlike Read, Write and Seek, Size reports 0 instead of throwing when no file is
			// open.
			return 0;
		}
	}

	public static long GetBytesFree()
	{
		return _GetBytesFree();
	}

	public static long GetFileSize(string _Filename)
	{
		return _GetFileSize(_Filename);
	}

	public static long GetFilesSize(string _Dirname, string _Filter)
	{
		// Forwards the directory and filter strings unchanged; how _Filter is matched is decided
		// on the native side.
		return _GetFilesSize(_Dirname, _Filter);
	}
	#endregion //CNativeFileAccess public interface
}
