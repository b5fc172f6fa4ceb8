/*
 * Watches Unity's log stream and writes each error or exception into the crash log through
 * CrashFileManager. It also uses the PlayerPrefs crash flag to spot a previous run that ended
 * abnormally. The flag is set true when the app resumes from pause and cleared on pause and on
 * destroy. A flag still true at the next Awake is therefore treated as a crash on the previous
 * launch.
 */
using PrivoTro.DragonFire;
using System;
using UnityEngine;

public class CrashReporter : MonoBehaviour
{
    static readonly string HEADER = "************************ Logs ************************";
    static readonly string FOOTER = "************************ #### ************************";

    CrashFileManager CFM;

    bool shownNativeAlert = false;
    /// <summary>
    /// Awake runs before OnEnable, so CFM exists before HandleLog is subscribed. DontDestroyOnLoad
    /// keeps logging alive across scene loads.
    /// </summary>
    void Awake()
    {
        CFM = new CrashFileManager();

        var crashStatus = CFM.LoadCrashStatus();
        if (crashStatus)
            TransmitFile();

        DontDestroyOnLoad(gameObject);
    }

    private void TransmitFile()
    {
        if (shownNativeAlert)
            NativeTools.Instance.ShowAlertBox("Crash Happened On Your Previous Launch!!", CFM.ReadAllText());
    }

    private void OnEnable()
    {
        Application.logMessageReceivedThreaded += HandleLog;
    }

    private void OnDisable()
    {
        Application.logMessageReceivedThreaded -= HandleLog;
    }

    private void OnApplicationPause(bool pauseStatus)
    {
        if (CFM != null)
            CFM.SetCrashStatus(!pauseStatus);
    }

    private void OnDestroy()
    {
        if (CFM != null)
            CFM.SetCrashStatus(false);
    }

    private void HandleLog(string logString, string stacktrace, LogType type)
    {

        string messageToLog = HEADER
            + "\n\nTime: "
            + System.DateTime.UtcNow.ToString()
            + "\n" + type.ToString()
            + "\n" + logString
            + "\n" + stacktrace
            + "\n\n" + FOOTER + "\n\n";

        // Only Error and Exception entries are alerted and written; warnings, asserts and plain
        // logs are formatted and then dropped.
        if (type == LogType.Exception || type == LogType.Error)
        {
            if (shownNativeAlert)
                NativeTools.Instance.ShowAlertBox("Alert!!", messageToLog);

            if (CFM != null)
                CFM.WriteAllText(messageToLog);
        }
    }
}
