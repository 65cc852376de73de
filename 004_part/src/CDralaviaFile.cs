/*
 * Wraps native Android-style file access. The static methods forward to static members of
 * CNativeFileAccessAndroid. Each instance owns its own accessor and forwards Open, Read, Write,
 * Seek, Size and Close to it, while tracking the filename and an open flag.
 */
using System.IO;

public class CDralaviaFile
{
	public string Filename
	{
		get { return m_Filename; }
		set { m_Filename = value; }
	}
	public bool IsOpen
	{
		get { return m_bIsOpen; }
	}

    public static bool CheckFileExists(string _Filename)
 	{
        return CNativeFileAccessAndroid.CheckFileExists_(_Filename);
 	}
 	
    public static bool CheckDirExists(string _Filename)
 	{
        return CNativeFileAccessAndroid.CheckDirExists_(_Filename);
 	}
 	
    public static bool CreateDirectory(string _Filename)
    {
        return CNativeFileAccessAndroid.CreateDirectory_(_Filename);
 	}
	
	public static bool DeleteFile(string _Filename)
	{
        return CNativeFileAccessAndroid.DeleteFile(_Filename);
	}
	
	public static string GetDirFiles(string _Dirname)
	{
        return CNativeFileAccessAndroid.GetDirFiles(_Dirname);
	}
	
	public static long GetFileSize(string _Filename)
	{
        return CNativeFileAccessAndroid.GetFileSize(_Filename);
	}
	
    public static long GetFilesSize(string _Dirname, string _Filter)
    {
        return CNativeFileAccessAndroid.GetFilesSize(_Dirname, _Filter);
    }

	public static long GetBytesFree()
	{
        return CNativeFileAccessAndroid.GetBytesFree();
	}
	
	public static bool RenameFile(string _Filename, string _NewFilename )
	{
        return CNativeFileAccessAndroid.RenameFile(_Filename, _NewFilename);
	}
	
	public bool CreateDirectory_(string _Filename)
	{
	    return m_Accessor.CreateDirectory(_Filename);
 	}

	public bool CheckDirExists_(string _Filename)
	{
	    return m_Accessor.CheckDirExists(_Filename);
	}

	public bool CheckFileExists_(string _Filename)
	{
        return m_Accessor.CheckFileExists(_Filename);
 	}
 	
	public bool Open(bool _bReadWrite)
	{
		// Reuses Filename, which stays null until it is set or until the other Open overload runs.
		return Open(m_Filename, _bReadWrite);
 	}
 	
	public bool Open(string _Filename, bool _bReadWrite)
	{
		m_Filename = _Filename;
		// Filename is updated even when opening fails, and IsOpen then stays false.
		m_bIsOpen = m_Accessor.Open(_Filename, _bReadWrite);
		return m_bIsOpen;
 	}
 	
	public int Write(int _NumBytes, byte[] _Data)
	{
		// Read, Write, Seek and Size pass straight to the accessor without consulting IsOpen.
		return m_Accessor.Write(_NumBytes, _Data);
 	}
 	
	public int Read(int _NumBytes, byte[] _Data)
	{
		return m_Accessor.Read(_NumBytes, _Data);
 	}
 	
	public bool Seek(int _Offset, int _Origin)
	{
		return m_Accessor.Seek(_Offset, _Origin);
	}

	public long Size()
	{
	    return m_Accessor.Size();
	}
	
	public int Close()
	{
		// The flag is cleared before the accessor closes, whatever Close returns.
		m_bIsOpen = false;
		return m_Accessor.Close();
	}

	private string m_Filename = null;
	private bool m_bIsOpen = false;
	private CNativeFileAccessAndroid m_Accessor = new CNativeFileAccessAndroid();
}
