using System;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Collections.Generic;

using SharpCompress.Compressors.BZip2;

using UnityEngine;

[Obfuscation(Exclude = true)]
public class DownloadManager : MonoBehaviour
{
    public enum DownloadState 
    {
        Init = 0,
        CheckFiles,
        WaitForCheckFiles,
        DownloadInit,
        DownloadFile,
        WaitForUnpacking,
        DownloadedAll,
        CopiedAll,
        Finish
    };
    
    public class CProgress
    {
        #region Variables
        private int m_Current;
        private int m_Num;
        private Mutex m_Mutex;
        #endregion

        #region functions

        public CProgress()
        {
            m_Mutex = new Mutex();
            Current = 0;
            Num = 0;
        }
       
        public void Reset()
        {
            m_Mutex.WaitOne();
            m_Current = 0;
            m_Num = 0;
            m_Mutex.ReleaseMutex();
        }

        #endregion

        #region properties

        public float Percentage
        {
            get
            {
                float val = 0f;
                m_Mutex.WaitOne();
                if (m_Num > 0)
                {
                    val = (float)m_Current / (float)m_Num;
                }
                m_Mutex.ReleaseMutex();
                return val;
            }
        }

        public int Current
        {
            get 
            { 
                m_Mutex.WaitOne();
                int retVal = m_Current;
                m_Mutex.ReleaseMutex();
                return retVal;
            }
            set 
            {
                m_Mutex.WaitOne();
                m_Current = value;
                m_Mutex.ReleaseMutex();
            }
        }

        public int Num
        {
            get 
            {
                m_Mutex.WaitOne();
                int retVal = m_Num;
                m_Mutex.ReleaseMutex();
                return retVal; 
            }
            set 
            {
                m_Mutex.WaitOne();
                m_Num = value;
                m_Mutex.ReleaseMutex();
            }
        }

        #endregion
    }

    private const int ERROR_RETRYS = 5;
    public string serveraddress = "203.0.113.10/cc_data";

    public float startTimer = 1;

    public static DownloadManager instance;

    private float m_ErrorStatusTimer;
    private float STATUS_ERROR_TIME = 3;

    public static bool HDDownloadFinished = false;
    public static bool HDModeIsOn = false;


    private enum EThreadStatus { INVALID, DONE, SIZE_MISMATCH, ERROR }

    private Thread m_UnpackThread;
    private Thread m_CheckThread;
    private WWW m_WWWObject;

    private Mutex m_Mutex;
    private CProgress m_CheckProgress = new CProgress();
    private CProgress m_UnpackProgress = new CProgress();

    private List<string> m_Filelist;
    private List<long> m_Sizelist;

    private AsyncOperation m_UnloadAssets;

    private string m_HdCacheText = String.Empty;

    private string m_ActBuildNumber;
    private string m_Datapath;
    private EThreadStatus m_ThreadAnswer;

    public float m_Lastpercent;
    private int m_CountDownloaded;
    private int m_ErrorCount = 0;
    private bool m_HdIsOn;
    public static string ForcedDownload = String.Empty;
    public static string ErrorMessage = String.Empty;

    private bool m_SomethingWentWrong;

    private EThreadStatus ThreadAnswer
    {
        get
        {
            m_Mutex.WaitOne();
            EThreadStatus retVal = m_ThreadAnswer;
            m_Mutex.ReleaseMutex();

            return retVal;
        }
        set
        {
            m_Mutex.WaitOne();
            WriteLog("Change ThreadAnswer from [" + m_ThreadAnswer + "] to [" + value + "]");
            m_ThreadAnswer = value;
            m_Mutex.ReleaseMutex();
        }
    }

    public int ListLength { get { return m_Filelist == null ? 0 : m_Filelist.Count; } }
    public int DownloadedCount { get { return m_CountDownloaded; } }
    public float LastPercent { get { return m_Lastpercent; } }
    public bool IsError { get { return m_ErrorCount >= ERROR_RETRYS; } }

    public CProgress UnpackProgress { get { return m_UnpackProgress; } }
    public CProgress CheckProgress { get { return m_CheckProgress; } }

    public static bool CheckSpace(ulong neededSpace)
    {
        return true;
    }

    private DownloadState m_ActState;
    public DownloadState ActState
    {
        get
        {
            return m_ActState;
        }
        set
        {
            WriteLog("Change State from [" + m_ActState + "] to [" + value + "]");
            m_ActState = value;
        }
    }

    public void Awake()
    {
        if (instance != null)
        {
            Destroy(gameObject);
        }
        else
        {
            m_Filelist = new List<string>();
            m_Sizelist = new List<long>();
            m_Mutex = new Mutex();
            m_Lastpercent = -1;
            m_CountDownloaded = 0;
            m_ErrorCount = 0;
            m_ErrorStatusTimer = 0;
            m_Mutex.WaitOne();
            ThreadAnswer = EThreadStatus.INVALID;
            m_Mutex.ReleaseMutex();
            m_Datapath = String.Empty;
            m_HdCacheText = String.Empty;
            m_HdIsOn = false;
            m_SomethingWentWrong = false;
        }
    }
        
  	public void Start () 
    {
        instance = this;
        DontDestroyOnLoad(this);

        ActState = DownloadState.Init;
	}

    public static string[] getDownloadVersion()
    {
        if (!String.IsNullOrEmpty(ForcedDownload))
        {
            return new string[2] { ForcedDownload.Substring(0, ForcedDownload.Length-2), ForcedDownload.Substring(ForcedDownload.Length-1) };
        }

        if (Application.isEditor)
        {
            return new string[2] { "0", "0" };
        }

        string[] splitted = CDralaviaAppInfo.BuildNumber.Split('_');
        splitted[1] = "0";

        return splitted;
    }

    public void Update()
    {
        if (startTimer > 0.0f)
        {
            startTimer -= Time.deltaTime;
            return;
        }

        if (ActState != DownloadState.Finish)
        {
            if (m_ErrorStatusTimer > 0)
            {
                m_ErrorStatusTimer -= Time.deltaTime;
                if (m_ErrorStatusTimer < 0)
                {
                    ErrorMessage = String.Empty;
                }
                return;
            }
            else if (!String.IsNullOrEmpty(ErrorMessage))
            {
                m_ErrorStatusTimer = STATUS_ERROR_TIME;
                return;
            }
        }
        
        switch (ActState)
        {
            case DownloadState.Init:
                ActState = DownloadState.CheckFiles;

                if (Application.isEditor)
                {
                    m_Datapath = Application.persistentDataPath + "/Data/";
                }
                else
                {
                    m_Datapath = Application.dataPath + "/Data/";
                }

                if (!Directory.Exists(m_Datapath))
                {
                    createDir(m_Datapath);
                }

                if (File.Exists(m_Datapath + "hdon"))
                {
                    m_HdIsOn = true;
                    HDModeIsOn = true;
                    File.Delete(m_Datapath + "hdon");
                }

                string[] dlnVersion = getDownloadVersion();

                m_ActBuildNumber = dlnVersion[0] + "_" + dlnVersion[1];
                
                WriteLog("Check HD-files for BuildNumber '" + m_ActBuildNumber + "' at " + serveraddress);

                if(dlnVersion[1] == "0")
                {
                    ActState = DownloadState.Finish;
                }
                else
                {
                    startDownload();
                }
                break;
            case DownloadState.CheckFiles:
                if (m_WWWObject == null)
                {
                    makeError(DownloadState.DownloadInit);
                }
                else if (!string.IsNullOrEmpty(m_WWWObject.error))
                {
                    makeError(DownloadState.Init);
                }
                else if (m_WWWObject.isDone)
                {
                    if (m_UnloadAssets == null || m_UnloadAssets.isDone)
                    {
                        m_UnloadAssets = Resources.UnloadUnusedAssets();
                    }

                    if (m_WWWObject.bytes.Length>0)
                    {
                        m_HdCacheText = ByteArrayToString(m_WWWObject.bytes);
                        string[] arrText = ByteArrayToString(m_WWWObject.bytes).Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);

                        WriteLog("Starting CRC-Check thread");

                        ErrorMessage = String.Empty;
                        m_ErrorCount = 0;

                        m_CheckProgress.Num = arrText.Length;
                        m_CheckProgress.Current = 0;

                        var methodParameter = new ParameterizedThreadStart(CheckFiles);
                        
                        if (m_CheckThread != null && m_CheckThread.IsAlive)
                        {
                            m_CheckThread.Abort();
                        }

                        m_CheckThread = new Thread(methodParameter);
                        m_CheckThread.Start(arrText);

                        ActState = DownloadState.WaitForCheckFiles;

                        WriteLog("CRC-Check thread started");
                    }
                    else
                    {
                        WriteLog("No textures for buildnumber " + m_ActBuildNumber + " found");
                        ActState = DownloadState.Finish;
                    }
                }
                break;
            case DownloadState.WaitForCheckFiles:
                if ((m_CheckThread == null || !m_CheckThread.IsAlive) && m_Mutex.WaitOne(1))
                {
                    WriteLog("CRC-Check done");
                    WriteLog("Need to download " + m_Filelist.Count + " files");

                    ActState = DownloadState.DownloadInit;

                    if (m_CheckThread != null && m_CheckThread.IsAlive)
                    {
                        m_CheckThread.Abort();
                    }
                    m_CheckThread = null;

                    m_Mutex.ReleaseMutex();

                    long neededSpace = 0;
                    for (int i = 0; i < m_Sizelist.Count; i++)
                    {
                        neededSpace += m_Sizelist[i];
                    }

                    if (!CheckSpace((ulong)neededSpace))
                    {
                        ErrorMessage = CDralaviaLocaManager.GetInstance().Get(1001496);
                        ActState = DownloadState.Finish;
                    }
                }
                break;
            case DownloadState.DownloadInit:
                ErrorMessage = String.Empty;

                if (m_UnloadAssets == null || m_UnloadAssets.isDone)
                {
                    m_UnloadAssets = Resources.UnloadUnusedAssets();
                }

                if (m_Filelist.Count == 0)
                {
                    ActState = DownloadState.DownloadedAll;
                }
                else
                {
                    ActState = DownloadState.DownloadFile;
                    startDownload("&file=" + m_Filelist[0]);
                }
                break;
            case DownloadState.DownloadFile:
                if (m_WWWObject == null)
                {
                    makeError(DownloadState.DownloadInit);
                }
                else if (!string.IsNullOrEmpty(m_WWWObject.error))
                {
                    makeError(DownloadState.DownloadFile);
                }                
                else if (m_WWWObject.isDone)
                {
                    WriteLog("Download at 100% (" + m_WWWObject.size + " | " + m_Filelist[0] + ")");
                    if (m_WWWObject.size == 0)
                    {
                        ErrorMessage = "File '" + m_Filelist[0] + "' from server was empty";
                        WriteLogError(ErrorMessage);

                        makeError(DownloadState.DownloadInit);
                    }
                    else
                    {
                        WriteLog("Starting unpack thread");

                        m_UnpackProgress.Current = 0;

                        if (m_UnpackThread != null && m_UnpackThread.IsAlive)
                        {
                            m_UnpackThread.Abort();
                        }

                        m_Mutex.WaitOne();
                        ThreadAnswer = EThreadStatus.INVALID;
                        m_Mutex.ReleaseMutex();

                        var methodParameter = new ParameterizedThreadStart(Unpack);
                        m_UnpackThread = new Thread(methodParameter);
                        m_UnpackThread.Start(m_WWWObject.bytes);

                        ActState = DownloadState.WaitForUnpacking;

                        WriteLog("Unpack thread started");
                    }
                }
                else
                {
                    m_Lastpercent = m_WWWObject.progress;
                }
                break;
            case DownloadState.WaitForUnpacking:
                if (m_UnpackThread == null || !m_UnpackThread.IsAlive)
                {
                    if (m_Mutex.WaitOne(1))
                    {
                        if (ThreadAnswer != EThreadStatus.DONE)
                        {
                            ErrorMessage = "Unpacking error: " + ThreadAnswer;

                            ThreadAnswer = EThreadStatus.INVALID;

                            WriteLogError(ErrorMessage);
                            makeError(DownloadState.DownloadInit);
                            m_Mutex.ReleaseMutex();
                        }
                        else
                        {
                            ThreadAnswer = EThreadStatus.INVALID;
                            m_Mutex.ReleaseMutex();

                            ActState = DownloadState.DownloadInit;
                            killWWW();

                            ErrorMessage = String.Empty;
                            m_ErrorCount = 0;
                            m_Lastpercent = -1;
                            m_CountDownloaded++;

                            setDontBackupFileIntern(m_Datapath + m_Filelist[0]);

                            removeLastFromList();
                        }
                    }
                }
                break;
            case DownloadState.DownloadedAll:
                if (!Application.isEditor)
                {
                    String[] filesFolder = Directory.GetFiles(Application.dataPath, "*.*", SearchOption.AllDirectories);
                    for (int i = 0; i < filesFolder.Length; i++)
                    {
                        string path = filesFolder[i].Replace('\\', '/');
                        string copypath = m_Datapath + filesFolder[i].Substring((Application.dataPath.Length + 1)).Replace('\\', '/');

                        if (!File.Exists(copypath))
                        {
                            try
                            {
                                createSymlinkIntern(filesFolder[i], copypath);
                                setDontBackupFileIntern(copypath);
                            }
                            catch (Exception e)
                            {
                                WriteLogError("FileCopy Error: " + e.Message);
                                ActState = DownloadState.Finish;
                                break;
                            }
                        }
                    }
                }

                if (ActState == DownloadState.DownloadedAll)
                {
                    ActState = DownloadState.CopiedAll;
                }
                break;
            case DownloadState.CopiedAll:
                if (!m_SomethingWentWrong)
                {
                    using (StreamWriter outfile = File.CreateText(m_Datapath + "hdon"))
                    {
                        outfile.Write(m_HdCacheText);
                        outfile.Close();
                    }

                    HDDownloadFinished = true;
                    WriteLog("Finished with downloading");
                }
                else
                {
                    WriteLog("Finished with downloading; but there was a checksum or filesize error");
                }

                ActState = DownloadState.Finish;
                break;
            case DownloadState.Finish:
                instance = null;
                Destroy(gameObject);
                break;
        }
    }
    
    private void createSymlinkIntern(string pathFrom, string pathTo)
    {
        createDir(pathTo);
        if (!(Application.isEditor))
        {
            File.Copy(pathFrom, pathTo);
        }
    }
        
    private void setDontBackupFileIntern(string filePath)
    {
        #if UNITY_IPHONE
        UnityEngine.iOS.Device.SetNoBackupFlag(filePath);
        #endif
    }

    private void addToList(string file, long size)
    {
        m_Filelist.Add(file);
        m_Sizelist.Add(size);
    }

    private void removeLastFromList()
    {
        m_Mutex.WaitOne();
        m_Filelist.RemoveAt(0);
        m_Sizelist.RemoveAt(0);
        m_Mutex.ReleaseMutex();
    }

    private bool testChecksum(string filepath, uint neededChecksum)
    {
        FileStream file = File.OpenRead(filepath);
        MemoryStream myStream = new MemoryStream();
        byte[] buffer = new byte[4096];

        copyStream(file, myStream, buffer);
        file.Close();
        file.Dispose();

        byte[] fileData = myStream.ToArray();
        myStream.Close();
        myStream.Dispose();

        var fileChecksumBytes = CChecksumCalculator.Instance.ComputeChecksumBytes(fileData, true);

        WriteLog("File Checksum = [" + System.BitConverter.ToUInt32(fileChecksumBytes, 0) + "]; Need: [" + neededChecksum + "]");

        var neededChecksumBytes = System.BitConverter.GetBytes(neededChecksum);

        if (fileChecksumBytes.Length != neededChecksumBytes.Length)
        {
            return false;
        }

        for (int i = 0; i < fileChecksumBytes.Length; i++)
        {
            if (fileChecksumBytes[i] != neededChecksumBytes[i])
            {
                return false;
            }
        }

        return true;
    }

    private void startDownload()
    {
        startDownload(String.Empty);
    }

    private void startDownload(string path)
    {
        if (m_WWWObject != null)
        {
            killWWW();
        }

        string fullURL = "http://" + serveraddress + "/download.php?rnd=" + UnityEngine.Random.Range(1000, 10000) + "&buildid=" + m_ActBuildNumber + path;
        WriteLog("GetWWW: " + fullURL);

        m_WWWObject = new WWW(fullURL);
    }
    
    private void makeError(DownloadState repeatState)
    {
        m_Lastpercent = -1;

        m_ErrorCount++;

        if (m_WWWObject != null)
        {
            if (!String.IsNullOrEmpty(m_WWWObject.error))
            {
                ErrorMessage = m_WWWObject.error;
                WriteLogError("Downloader: " + ErrorMessage);
            }

            killWWW();
        }
        else
        {
            ErrorMessage = "WWW NullPointerException";
            WriteLogError(ErrorMessage);
        }

        if (m_ErrorCount >= ERROR_RETRYS)
        {
            WriteLogError("Download stopped because of too much errors");
            ActState = DownloadState.Finish;
        }
        else
        {
            ActState = repeatState;
        }
    }

    private bool isInsideDatapath(string file)
    {
        try
        {
            string basePath = Path.GetFullPath(m_Datapath);
            string fullPath = Path.GetFullPath(m_Datapath + file);
            return fullPath.Length > basePath.Length && fullPath.StartsWith(basePath, StringComparison.Ordinal);
        }
        catch (Exception)
        {
            return false;
        }
    }

    private static void createDir(string path)
    {
        string dirPath = path.Substring(0, path.LastIndexOf("/"));
        if (!Directory.Exists(dirPath))
        {
            Directory.CreateDirectory(dirPath);
        }
    }
        
    private string ByteArrayToString(byte[] arr)
    {
        System.Text.ASCIIEncoding enc = new System.Text.ASCIIEncoding();
        return enc.GetString(arr);
    }

    private void killWWW()
    {
        if (m_WWWObject != null)
        {
            m_WWWObject.Dispose();
            m_WWWObject = null;
        }
    }

    private void copyStream(Stream source, Stream destination, byte[] buffer)
    {
        if (source == null || destination == null || buffer == null || buffer.Length < 128)
        {
            return;
        }

        m_UnpackProgress.Current = 0;

        bool ok = true;
        int count = 0;
        while (ok)
        {
            int numRead = source.Read(buffer, 0, buffer.Length);
            count += numRead;
            
            if (numRead > 0)
            {
                destination.Write(buffer, 0, numRead);
            }
            else
            {
                ok = false;
            }

            m_UnpackProgress.Current = count;
        }

    }

    private static void WriteLog(string text)
    {
        CDralaviaDebug.Log("[DownloadManager] " + text, CDralaviaLogType.HD);
    }

    private static void WriteLogError(string text)
    {
        CDralaviaDebug.LogError("[DownloadManager] " + text, CDralaviaLogType.HD);
    }

    public void CheckFiles(object param)
    {
        m_Mutex.WaitOne();

        var cacheText = param as string[];

        int num = 1;
        foreach (var arrElement in cacheText)
        {
            m_CheckProgress.Current = num++;

            var singleInfo = arrElement.Split('~');

            if (!isInsideDatapath(singleInfo[0]))
            {
                WriteLogError(singleInfo[0] + " is not a path inside the data folder ... skipping");
                continue;
            }
	    
            if (!File.Exists(m_Datapath + singleInfo[0]))
            {
                WriteLog(singleInfo[0] + " does not exist ... add to download list");
                long size = 0;
                if (singleInfo.Length > 1)
                {
                    size = long.Parse(singleInfo[1]);
                }

                addToList(singleInfo[0], size);
            }
            else if (singleInfo.Length > 1 && long.Parse(singleInfo[1]) > 0 && new FileInfo(m_Datapath + singleInfo[0]).Length != long.Parse(singleInfo[1]))
            {
                if (!m_HdIsOn)
                {
                    WriteLog(singleInfo[0] + " has not the correct size. Redownload it");
                    File.Delete(m_Datapath + singleInfo[0]);
                    addToList(singleInfo[0], long.Parse(singleInfo[1]));
                }
                else
                {
                    m_SomethingWentWrong = true;
                    WriteLog(singleInfo[0] + " has not the correct size. Ignoring in HDMode");
                }
            }
            else if (singleInfo.Length > 2 && uint.Parse(singleInfo[2]) > 0 && !testChecksum(m_Datapath + singleInfo[0], uint.Parse(singleInfo[2])))
            {
                if (!m_HdIsOn)
                {
                    WriteLog(singleInfo[0] + " checksum failed. Redownload it");
                    File.Delete(m_Datapath + singleInfo[0]);
                    addToList(singleInfo[0], long.Parse(singleInfo[1]));
                }
                else
                {
                    m_SomethingWentWrong = true;
                    WriteLog(singleInfo[0] + " checksum failed. Ignoring in HDMode");
                }
            }
        }

        m_Mutex.ReleaseMutex();
    }

    public void Unpack(object param)
    {
        bool errorOccured = false;
        DateTime actTime = DateTime.Now;

        m_UnpackProgress.Current = 0;
        m_UnpackProgress.Num = (int)m_Sizelist[0];

        byte[] cacheText = param as byte[];

        BZip2Stream bzipStream = null;
        FileStream writer = null;
        byte[] buffer;

        try
        {
            bzipStream = new BZip2Stream(new MemoryStream(cacheText), SharpCompress.Compressors.CompressionMode.Decompress, false);

            createDir(m_Datapath + m_Filelist[0]);
            writer = File.Create(m_Datapath + m_Filelist[0]);
            buffer = new byte[4096];

            copyStream(bzipStream, writer, buffer);

            writer.Flush();

            if (writer.Length == m_Sizelist[0])
            {
                ThreadAnswer = EThreadStatus.DONE;
            }
            else
            {
                ThreadAnswer = EThreadStatus.SIZE_MISMATCH;
            }
        }
        catch (Exception e)
        {
            ThreadAnswer = EThreadStatus.ERROR;
            WriteLogError("Unpackthread ERROR: " + e.ToString());
            errorOccured = true;
        }

        if (bzipStream != null)
        {
            bzipStream.Close();
            bzipStream.Dispose();
            bzipStream = null;
        }

        if (writer != null)
        {
            writer.Close();
            writer.Dispose();
            writer = null;
        }

        int realTime;
        TimeSpan threadTime = DateTime.Now - actTime;
        realTime = (int)threadTime.TotalMilliseconds;
        if (!errorOccured && realTime < 2000)
        {
            Thread.Sleep(2000 - realTime);
        }

        WriteLog("Unpacking Thread lasts " + realTime + "ms (" + (int)(DateTime.Now - actTime).TotalMilliseconds + "ms)");
    }
}
