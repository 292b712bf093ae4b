/*
 * Mirrors every Unity log message into a numbered file in persistentDataPath and, on quit, keeps
 * it as log.txt unless an error occurred. Awake picks the first unused name and subscribes, and
 * handleUnityLog writes each record. OnApplicationQuit unsubscribes and closes the writer. It then
 * either promotes the file, replacing the previous log.txt, or leaves it under its numbered name
 * when an error or exception was seen.
 */
using UnityEngine;
using System.IO;

public class DebugController : MonoInjector<DebugController>
{
    //VARIABLES
    #region
    //logger
    bool logImportanceLocked = false;
    StreamWriter logger;
    string currentLogFilePath;

    #region  monobehaviour methods
    void Awake()
    {   
        MonoInjector<DebugController>.RegisterInjection(this);

        currentLogFilePath = DetectValidLogFilePath();
        logger = new StreamWriter(currentLogFilePath);
        Application.logMessageReceived += handleUnityLog;
    }
    #endregion


    
    #endregion

    /// <summary>
    /// With log0X and log1X present, this returns the path ending in log2X.
    /// </summary>
    string DetectValidLogFilePath()
    {
        int attempt = 0;
        while (File.Exists(Application.persistentDataPath + "/log" + attempt + "X"))
        {
            attempt++;
        }
        return Application.persistentDataPath + "/log" + attempt + "X";
    }

    void handleUnityLog(string logString, string stackTrace, LogType type)
    {
        if (type == LogType.Error || type == LogType.Exception)
        {
            logImportanceLocked = true;
        }
        // Each record ends with "___", which DevModeController's file reader uses to split
        // entries.
        logger.WriteLine("#TYPE:" + "\n" + type);
        logger.WriteLine("#MESSAGE:" + "\n" + logString);
        logger.WriteLine("#TRACE:" + "\n" + stackTrace);
        logger.WriteLine("___");
    }

    void OnApplicationQuit()
    {
        Application.logMessageReceived -= handleUnityLog;
        logger.Close();
        if (!logImportanceLocked)
        {
            string finalPath = Application.persistentDataPath + "/log.txt";
            if (File.Exists(finalPath))
            {
                File.Delete(finalPath);
            }
            File.Move(currentLogFilePath, finalPath);
        }
    }
}
