/*
 * Writes the game's run log to a timestamped file under UserData/Log, deleting older log files at
 * startup, and copies Unity console messages into the same file. Init opens the file and hooks
 * LogCallback to Unity's threaded log event, so both the static GeneralLog, GeneralWarning and
 * GeneralError helpers and engine messages reach one lock-guarded writer. The static helpers first
 * check a per-category suppression table. Output is buffered and flushed about every fifty lines,
 * on each error or exception, or on an explicit Flush, and Shutdown closes the writer. Profile
 * runs a delegate and can log how long it took.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Diagnostics;
using UnityEngine;
using COW;

namespace SolneZa
{
    public class BSLog
    {
        /// <summary>
        /// Single shared logger; the constructor is protected, so the static helpers all route
        /// through this instance.
        /// </summary>
        public static readonly BSLog Instance = new BSLog();

	    public delegate void ProfileFunction_Void();
	    public delegate T ProfileFunction<T>();

	    public class ProfileOptions
	    {
		    public bool LogBounds;
		    public bool LogTime;
	    }

        private string parentFolderPath;

	    public const string PathLogDir = "UserData/Log";
	    public string PathLogFile = string.Empty;
	    private FileStream streamLog;
	    private StreamWriter swLog;
        private bool isInit;

        /// <summary>
        /// XOR key used by EncryptLog on each encoded byte.
        /// </summary>
        private const byte LOG_ENCRYPT_KEY = 90;
        /// <summary>
        /// Shared 10 KB scratch buffer that EncryptLog encodes into; its contents are replaced on
        /// every call.
        /// </summary>
        private byte[] ByteBuffer = new byte[1024 * 10];

        bool m_bAllowSuppression = true;
        /// <summary>
        /// Categories marked as suppressed by InitLoggerCfg; a category not listed here, such as
        /// ELT_PublishLog or ELT_Warning, is let through.
        /// </summary>
        ELogType[] m_SuppressedFlagType = new ELogType[] {  
                                                            ELogType.ELT_UI, 
                                                            ELogType.ELT_AI, 
                                                            ELogType.ELT_LoadAsset,
                                                            ELogType.ELT_Weapon,
                                                            ELogType.ELT_Move,
                                                            ELogType.ELT_Log,
                                                            ELogType.ELT_InternalLog,
                                                          };
        /// <summary>
        /// Indexed by the integer value of ELogType; a true entry means messages of that category
        /// are dropped.
        /// </summary>
        bool[] m_bSuppressedFlags;
        bool m_bShutedDown = false;

        /// <summary>
        /// Counts lines written since the last periodic flush; LogCallback compares it with
        /// LOG_FLUSH_COUNT, which also caps the recent-line queue.
        /// </summary>
        int m_LogCounter = 0;
        const int LOG_FLUSH_COUNT = 50;
        private const string EDITOR_DATA_PATH_REMOVE = "/Assets";
        
		protected BSLog()
		{
		}
		
		public bool ShutedDown
		{
			get { return m_bShutedDown; }
		}

        /// <summary>
        /// Holds the most recent formatted lines; LogCallback drains it when an exception is
        /// logged.
        /// </summary>
        Queue<string> m_LogCacheQueue = new Queue<string>();

        /// <summary>
        /// Sizes the flag table to ELT_MAX + 1 so every enum value up to ELT_MAX is a valid index,
        /// clears it, then marks each listed category as suppressed.
        /// </summary>
        protected void InitLoggerCfg()
        {
            int nMax = (int)ELogType.ELT_MAX+1;
            m_bSuppressedFlags = new bool[nMax];
            for (int i = 0; i < nMax; i++)
                m_bSuppressedFlags[i] = false;

            for (int i = 0; i < m_SuppressedFlagType.Length; i++)
            {
                int iFlag = (int)m_SuppressedFlagType[i];
                m_bSuppressedFlags[iFlag] = true;
            }
        }

        /// <summary>
        /// Sets up suppression, prunes old logs, opens the new file and hooks Unity's log event;
        /// only the first call does any work.
        /// </summary>
        public void Init()
        {
            // isInit is set before anything can fail, so a failed setup is not retried and
            // IsSuppressed starts applying the table from here on.
            if (isInit) return;
            isInit = true;
            InitLoggerCfg();

            try
            {
                parentFolderPath = GetDataFolderPath();
                // Joins the data folder and the log directory with exactly one slash, whether or
                // not the folder path already ends in one.
                var pathLogDir = parentFolderPath.EndsWith("/") ? parentFolderPath + PathLogDir : parentFolderPath + "/" + PathLogDir;
                // Pruning runs before the new file is created, so at most four older logs survive
                // next to the new one.
                DeleteOldLogs(pathLogDir, 4);
                // The file name has one-second resolution, as BS_ followed by the
                // yyyy_MM_dd_HH_mm_ss format and .log.
                PathLogFile = String.Format("{0}/BS_{1}.log", pathLogDir, DateTime.Now.ToString("yyyy_MM_dd_HH_mm_ss"));

                try
                {
                    Directory.CreateDirectory(pathLogDir);
                    // FileShare.ReadWrite lets other processes open the log while this stream
                    // holds it.
                    streamLog = new FileStream(PathLogFile, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite);
                    UnityEngine.Debug.Log("create log file " + pathLogDir);
                }
                catch (Exception ex)
                {
                    // swLog does not exist yet, so LogCallback drops this message; the failure is
                    // visible only through the Unity console line after it.
                    GeneralError(ex.ToString());
                    UnityEngine.Debug.LogError("create log file " + pathLogDir + " failed");
                }

                // Without a stream the method returns before registering the callback and before
                // the identification log.
                if (streamLog == null)
                {
                    GeneralLog(String.Format("Create log file GetFileStreamFromUserData failed"));
                    return;
                }

                GeneralLog(String.Format("Logger LogPath is {0}/{1}", parentFolderPath, PathLogFile));

                swLog = new StreamWriter(streamLog);
                if (swLog == null)
                {
                    GeneralLog(String.Format("swLog open failed"));
                    return;
                }
                m_bShutedDown = false;

                // First line of every log file; it uses the same bracketed type and timestamp
                // layout as LogCallback.
                swLog.Write(String.Format("[Log][{0}] Logger Beginning\r\n", GetTimeStamp()));
            }
            catch (Exception)
            {
                streamLog = null;
                swLog = null;
            }

            // From here on, any Unity log message, from any thread, is passed to LogCallback and
            // written to the file.
            RegisterLogCallback(Instance.LogCallback);

            PrintIdentifyLog();
        }

        /// <summary>
        /// Encodes the string with the writer's encoding into ByteBuffer, XORs each encoded byte
        /// with LOG_ENCRYPT_KEY, and reports the valid byte count through writeLen; the returned
        /// array is the shared buffer itself.
        /// </summary>
        private byte[] EncryptLog(string logString, ref int writeLen)
        {
            writeLen = swLog.Encoding.GetBytes(logString, 0, logString.Length, ByteBuffer, 0);
            for (int i = 0; i < writeLen; ++i)
            {
                ByteBuffer[i] ^= LOG_ENCRYPT_KEY;
            }
            return ByteBuffer;
        }

        public void Reset()
        {
            Flush();
        }

		private void RegisterLogCallback(Application.LogCallback handler)
		{
			Application.logMessageReceivedThreaded += handler;
		}		
		
        /// <summary>
        /// Marks the logger shut down so the static helpers stop writing, writes a closing line,
        /// flushes and closes the writer; errors while closing are swallowed.
        /// </summary>
        public void Shutdown()
        {
            // Set first so the static helpers stop calling LogCallback before the writer is
            // closed.
            m_bShutedDown = true;
        	RegisterLogCallback(null);
            if (swLog != null)
            {
                try
                {
                    swLog.Write(String.Format("[Log][{0}] WILog Closing\r\n", GetTimeStamp()));
                    Flush();
                    swLog.Close();
                    // Clearing swLog turns later LogCallback and Flush calls into no-ops.
                    swLog = null;
                }
                catch (Exception ex)
                {
                    ex.ToString();
                }
            }
		}
		
		/// <summary>
		/// Entry point for every write, from both the static helpers and Unity's threaded log
		/// event; it writes one line as [type][timestamp] message followed by CRLF.
		/// </summary>
		public void LogCallback(string strLog, string stackTrace, LogType type)
        {
            // Unity raises logMessageReceivedThreaded on whichever thread logged, so the writer,
            // the queue and the counter are shared under this lock, which Flush also takes.
            lock (this)
            {
                try
                {
                    if (swLog != null)
                    {
                        string strCallback = String.Format("[{0}][{1}] {2}\r\n", type.ToString(), GetTimeStamp(), strLog);

                        swLog.Write(strCallback);

                        // Dequeue runs only when the count exceeds 50, so the queue settles at 51
                        // entries: at 51 one is removed, then the new line brings it back to 51.
                        if (m_LogCacheQueue.Count > LOG_FLUSH_COUNT)
                        {
                            m_LogCacheQueue.Dequeue();
                        }
                        m_LogCacheQueue.Enqueue(strCallback);

                        // The check comes before the increment, so the counter reaches 50 after
                        // fifty lines, the next line triggers the flush, and the counter restarts
                        // at 1.
                        if (m_LogCounter >= LOG_FLUSH_COUNT)
                        {
                            swLog.Flush();
                            m_LogCounter = 0;
                        }
                        m_LogCounter++;

                        // Errors and exceptions get a second line carrying the stack trace and are
                        // flushed at once, so they reach the disk even if the process dies right
                        // after.
                        if (type == LogType.Exception || type == LogType.Error)
                        {
                            swLog.Write(String.Format("[{0}][{1}] {2},{3}\r\n", type.ToString(), GetTimeStamp(), strLog, stackTrace));
                            swLog.Flush();
                            m_LogCounter = 0;
                        }

                        // On an exception the recent-line queue is emptied into a list and copied
                        // newest-first into sbQue, so the history restarts from the next line.
                        if (type == LogType.Exception)
                        {
                            StringBuilder sbQue = new StringBuilder(); 
                            List<string> listLog = new List<string>();      
                            while (m_LogCacheQueue.Count > 0)
                            {
                                listLog.Add(m_LogCacheQueue.Dequeue());
                            }
                            for (int i = listLog.Count-1; i >= 0; i--)
                            {
                                sbQue.Append(listLog[i]);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    ex.ToString();
                    // Any failure while writing the log quits the application.
                    Application.Quit();
                }
            }
		}

        /// <summary>
        /// Sends the message to the crash-report agent together with a fixed test exception; any
        /// exception thrown by the report is swallowed.
        /// </summary>
        public static void Report(string message)
        {
            try
            {
                BuglyAgent.ReportException(new System.Exception("BO_TestException"), message);
            }
            catch (Exception)
            {
                return;
            }
        }
		
		/// <summary>
		/// Produces date, time and milliseconds separated by a space, using LOG_DATE_FORMAT.
		/// </summary>
		private static string GetTimeStamp()
		{
            return DateTime.Now.ToString(LOG_DATE_FORMAT);
		}

        /// <summary>
        /// Pushes buffered text to the file under the same lock as LogCallback; it does nothing
        /// before Init or after Shutdown, and it swallows write errors.
        /// </summary>
        public void Flush()
        {
			lock (this)
			{
	        	try
	        	{
	            	if (swLog != null)
	            	{
	            	    swLog.Flush();
	            	}
	        	}
	        	catch (Exception ex)
	        	{
	        		ex.ToString();
	        	}
			}
        }

        /// <summary>
        /// Keeps the reservedCount most recently written .log files in dir and deletes the rest; a
        /// missing or empty dir is ignored.
        /// </summary>
        private void DeleteOldLogs(string dir, int reservedCount)
        {
            // judge parameters.
            if (String.IsNullOrEmpty(dir) || !Directory.Exists(dir)) return;

            var dirUtil = new DirectoryInfo(dir);
            
            var logFiles = dirUtil.GetFileSystemInfos("*.log");
            if (logFiles.Length > reservedCount)
            {
                // arrange the fileInfo
                Array.Sort(logFiles, (f1,f2) =>
                {
                        return (f1.LastWriteTimeUtc > f2.LastWriteTimeUtc)  ? 1 : -1;
                });

                int count = 0;
                // With 7 logs and reservedCount 4, indexes 0 to 2, the three oldest, are deleted.
                for (int index = 0; index < logFiles.Length - reservedCount; index++)
                {
                    var logFile = logFiles[index];
                    // Re-checks the exact suffix before deleting; a failed delete is logged to the
                    // Unity console and the loop continues.
                    if (logFile.FullName.EndsWith(".log"))
                    {
                        try
                        {
                            logFile.Delete();
                            count++;
                        }
                        catch (System.Exception ex)
                        {
                            UnityEngine.Debug.Log(string.Format(" Failed to Delete log file{0} ,error : {1}", logFile.FullName, ex.ToString()));
                        }
                    }
                }
            }
        }

        private static string EDITOR_DATA_PATH = null;

        /// <summary>
        /// In the editor returns the project root, computed once and cached; on other platforms it
        /// returns Unity's persistent data path.
        /// </summary>
        public static string GetDataFolderPath()
        {
            string result = string.Empty;
            if (Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.OSXEditor)
            {
                if (String.IsNullOrEmpty(EDITOR_DATA_PATH))
                {
                    EDITOR_DATA_PATH = Application.dataPath;
                    // Drops the trailing "/Assets" from dataPath, so a path ending in
                    // MyProj/Assets becomes one ending in MyProj.
                    EDITOR_DATA_PATH = EDITOR_DATA_PATH.Substring(0, EDITOR_DATA_PATH.Length - EDITOR_DATA_PATH_REMOVE.Length);
                }                
                result = EDITOR_DATA_PATH;
                if (result == null)
                {
                    result = string.Empty;
                }
            }
            else
            {
                result = Application.persistentDataPath;
            }
            return result;
        }
		
        /// <summary>
        /// Nothing is suppressed before Init or when m_bAllowSuppression is false; enum values
        /// beyond the table are let through.
        /// </summary>
        public bool IsSuppressed(ELogType type)
        {
            if (!this.m_bAllowSuppression || !isInit)
            {
                return false;
            }
            int nFlag = (int)type;
            if (nFlag < this.m_bSuppressedFlags.Length)
            {
                return this.m_bSuppressedFlags[nFlag];
            }
            return false;
        }

        /// <summary>
        /// Plain log line in the ELT_Log category, which is in the suppressed list, so after Init
        /// these calls are dropped.
        /// </summary>
        public static void GeneralLog(string msg, params object[] paras)
        {
            GeneralLog(ELogType.ELT_Log, msg, paras);
        }

        /// <summary>
        /// Same as GeneralLog, then forces buffered text to disk.
        /// </summary>
        public static void GeneralLogWithFlush(string msg, params object[] paras)
        {
            GeneralLog(ELogType.ELT_Log, msg, paras);

            Instance.Flush();
        }

        /// <summary>
        /// Wraps the message in a lime color tag before logging it.
        /// </summary>
        public static void GeneralLogLime(string msg, params object[] paras)
        {
            GeneralLog(ELogType.ELT_Log, "<color=lime>" + msg + "</color>", paras);
        }

        /// <summary>
        /// Logs a full stack trace with file and line info, then the message, both wrapped in a
        /// lime color tag and both subject to ELT_Log suppression.
        /// </summary>
        public static void GeneralLogST(string msg, params object[] paras)
        {
            StackTrace st = new StackTrace(true);
            string strST = st.ToString();
            GeneralLog(ELogType.ELT_Log, "<color=lime>" + strST + "</color>", paras);
            GeneralLog(ELogType.ELT_Log, "<color=lime>" + msg + "</color>", paras);
        }

        /// <summary>
        /// Suppression is checked before formatting, so suppressed messages cost no String.Format
        /// call.
        /// </summary>
        public static void GeneralLog(ELogType type, string msg, params object[] paras)
        {
            if (!Instance.IsSuppressed(type))
            {
                // String.Format runs only when arguments are given, so a message containing braces
                // but no arguments is written unchanged.
                string strMsg = (paras == null || paras.Length == 0) ? msg : String.Format(msg, paras);

                if (!Instance.ShutedDown)
                {
                    Instance.LogCallback(strMsg, String.Empty, LogType.Log);
                }
            }
        }

        /// <summary>
        /// Logs under ELT_PublishLog, which is not in the suppressed list.
        /// </summary>
        public static void PublishLog(string msg, params object[] paras)
        {
            GeneralLog(ELogType.ELT_PublishLog, msg, paras);
        }

        public static void GeneralWarning(string msg, params object[] paras)
        {
            GeneralWarning(ELogType.ELT_Warning, msg, paras);
        }

        /// <summary>
        /// Same path as GeneralLog, but the line is tagged as a Warning.
        /// </summary>
        public static void GeneralWarning(ELogType type, string msg, params object[] paras)
        {
            if (!Instance.IsSuppressed(type))
            {
                string strMsg = (paras == null || paras.Length == 0) ? msg : String.Format(msg, paras);

                if (!Instance.ShutedDown)
                {
                    Instance.LogCallback(strMsg, String.Empty, LogType.Warning);         
                }
            }
        }
        
        public static void GeneralError(string msg, params object[] paras)
        {
            GeneralError(ELogType.ELT_Error, msg, paras);
        }

        public static void LogAndFlush(string msg, params object[] paras)
        {
            GeneralLog(msg, paras);
            Instance.Flush();
        }

        public static void LogAndFlush(ELogType type, string msg, params object[] paras)
        {
            GeneralLog(type, msg, paras);          
            Instance.Flush();
        }

        /// <summary>
        /// Tagged as Error, so LogCallback adds the stack-trace line and flushes at once.
        /// </summary>
        public static void GeneralError(ELogType type, string msg, params object[] paras)
        {
            if (!Instance.IsSuppressed(type))
            {
                string strMsg = (paras == null || paras.Length == 0) ? msg : String.Format(msg, paras);

                if (!Instance.ShutedDown)
                {
                    Instance.LogCallback(strMsg, String.Empty, LogType.Error);
                }
            }
        }

        /// <summary>
        /// When expression is false, logs "Assert failed: " plus the message as an error in the
        /// ELT_Error category.
        /// </summary>
        public static void Assert(bool expression, string msg = "")
        {
            if (!expression)
            {
                string strMsg = "Assert failed: " + msg;
                GeneralError(strMsg);
            }
        }

        /// <summary>
        /// Goes through Unity's console; once Init has hooked the threaded event, the exception
        /// also reaches LogCallback as LogType.Exception.
        /// </summary>
        public static void LogException(Exception exception)
        {
            UnityEngine.Debug.LogException(exception);
        }

		/// <summary>
		/// Writes device, graphics and screen details as one warning so each log file records the
		/// hardware it came from.
		/// </summary>
		private void PrintIdentifyLog()
		{
            string pattern = @"MobileInfo: 
            id:{0}
            name:{1}
            system:{2}
            meme:{3}
            gName:{4}
            gVer:{5}
            gMemory:{6}
            shader:{7}
            screen:{8}-{9}
            dpi:{10}";
			GeneralWarning(pattern,
			              SystemInfo.deviceUniqueIdentifier,
			              SystemInfo.deviceName,
			              SystemInfo.operatingSystem,
						  SystemInfo.systemMemorySize,
						  SystemInfo.graphicsDeviceName,
						  SystemInfo.graphicsDeviceVersion,
						  SystemInfo.graphicsMemorySize,
						  SystemInfo.graphicsShaderLevel,
						  UnityEngine.Screen.width,
						  UnityEngine.Screen.height,
						  UnityEngine.Screen.dpi);
		}

		/// <summary>
		/// Always false, so Profile only runs the delegate and logs nothing.
		/// </summary>
		public static bool Profiling
		{
			get { return false; }
		}

		/// <summary>
		/// Runs function; when Profiling is on, it also logs enter and exit lines if LogBounds is
		/// set, and the elapsed milliseconds if LogTime is set; a null function is ignored.
		/// </summary>
		public static void Profile(string text, ProfileFunction_Void function, ProfileOptions options = null)
		{
			if (function == null)
			{
				return;
			}

			if (!Profiling)
			{
				function();
				return;
			}

			if (String.IsNullOrEmpty(text))
			{
				// With no label, the delegate's ToString is used as the text.
				text = function.ToString();
			}

			if (options == null)
			{
				options = DefaultProfileOptions;
			}

			if (options.LogBounds)
			{
				BSLog.GeneralLog(" + " + text);
			}

			// Elapsed time is the difference between two wall-clock readings; a call from 0 ms to
			// 12.5 ms logs " @ text: 12.5 ms".
			DateTime funcBegin = DateTime.Now;
			function();
			DateTime funcEnd = DateTime.Now;

			if (options.LogBounds)
			{
				BSLog.GeneralLog(" - " + text);
			}

			if (options.LogTime)
			{
				BSLog.GeneralLog(" @ " + text + ": " + (funcEnd - funcBegin).TotalMilliseconds + " ms");
			}
		}

		/// <summary>
		/// Same as the void overload but returns the delegate's result; a null function yields
		/// default(T).
		/// </summary>
		public static T Profile<T>(string text, ProfileFunction<T> function, ProfileOptions options = null)
		{
			if (function == null)
			{
				return default(T);
			}

			if (!Profiling)
			{
				return function();
			}

			if (String.IsNullOrEmpty(text))
			{
				text = function.ToString();
			}

			if (options == null)
			{
				options = DefaultProfileOptions;
			}

			if (options.LogBounds)
			{
				BSLog.GeneralLog(" + " + text);
			}

			DateTime funcBegin = DateTime.Now;
			T result = function();
			DateTime funcEnd = DateTime.Now;

			if (options.LogBounds)
			{
				BSLog.GeneralLog(" - " + text);
			}

			if (options.LogTime)
			{
				BSLog.GeneralLog(" @ " + text + ": " + (funcEnd - funcBegin).TotalMilliseconds + " ms");
			}

			return result;
		}

		/// <summary>
		/// The "fff" part adds milliseconds after a space, giving date, then time, then three
		/// digits.
		/// </summary>
		private static string LOG_DATE_FORMAT = "yyyy-MM-dd HH:mm:ss" + " " + "fff";
		/// <summary>
		/// Used when a caller passes no options: time is logged, enter and exit lines are not.
		/// </summary>
		private static ProfileOptions DefaultProfileOptions = new ProfileOptions()
		{
			LogBounds = false,
			LogTime = true,
		};
    }
}
