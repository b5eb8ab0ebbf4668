/*
 * Holds debug toggles read by other code and, outside the editor, appends warnings and errors to
 * per-version text files. Update toggles the in-game console with the 0 key when ConfigManager has
 * debug on and MainManager is not in a menu. SetupLogWriters must run before LogFile writes
 * anything. It creates a folder named after the compiled version under the data path, opens both
 * files for appending with a version-and-time header, and sets the flag that LogFile checks.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using DG.Tweening;
using System.IO;
using Torrolin.Works;

public class DebugPlusManager : Singleton<DebugPlusManager>
{
    #region Values

    private const int MAX_CHAR_ERROR_CALL = 512;
    [SerializeField] private GameObject inGameDebugConsole;
    [Header("Debug Options")]
    [SerializeField] private bool showEnemyHealth;
    [SerializeField] private bool showColliderVisuals;
    [SerializeField] private bool showRaftOwnership;
    [SerializeField] private bool lockerInShop;
    [SerializeField] private bool trainingDummiesInGame;
    [SerializeField] private bool delayedGameOver;
    string debugWritersHeader = "";
    /// <summary>
    /// True while the console is closed.
    /// </summary>
    private bool debugLocked = true;

    TextWriter debugWarningWriter;
    TextWriter debugErrorWriter;
    /// <summary>
    /// Counters start at 0 each session, so entry numbering restarts even though the files are
    /// appended to.
    /// </summary>
    private int warningCounter;
    private int errorCounter;
    private bool debugWritersSetup = false;

    #endregion

    #region Start, Update, OnEnable/Disable

    void Start()
    {

    }

    void OnEnable()
    {
    }

    void OnDisable()
    {
    }

    void Update()
    {
        if (Singleton<ConfigManager>.Instance.GetDebug() && !Singleton<MainManager>.Instance.GetInMenu())
        {
            if (Input.GetKeyDown(KeyCode.Alpha0))
            {
                // Example: locked is true, so this call opens the console and sets locked to
                // false; the next press passes false and closes it.
                ToggleDebugConsole(debugLocked);
            }
        }
    }

    #endregion

    public void ToggleDebugConsole(bool _on)
    {
        debugLocked = !_on;
        inGameDebugConsole.SetActive(_on);
    }

    #region Log File Creation

    void SetupLogWriters()
    {
        // Writers are set up only outside the editor, so LogFile writes nothing in the editor.
        if (!Application.isEditor)
        {
            debugWritersHeader = Torrolin.Works.Telrifen.GetCompiledVersion() + "\n" + GetTimeFormat() + "\n\n";
            string _path = Application.dataPath + "/Logs/" + Torrolin.Works.Telrifen.GetCompiledVersion();
            // CreateDirectory also creates any missing parent folders; the existence check below
            // prevents the writers from opening if the folder still does not exist.
            if (!Directory.Exists(_path))
            {
                Directory.CreateDirectory(_path);
            }

            if (Directory.Exists(_path))
            {
                SetupDebugLogWriters(_path);
            }
        }
    }

    void SetupDebugLogWriters(string _path)
    {
        // The true argument opens each file for appending, so every session adds its header and
        // entries after earlier ones for the same version.
        debugWarningWriter = new StreamWriter(_path + "/Warnings.txt", true);
        debugErrorWriter = new StreamWriter(_path + "/Errors.txt", true);
        debugWarningWriter.WriteLine(debugWritersHeader);
        debugErrorWriter.WriteLine(debugWritersHeader);

        debugWritersSetup = true;
    }

    public void LogFile(string _logString, string _stackTrace, LogType _type)
    {
        // Check if the writers are set up (only in build) and not a Log message
        if (debugWritersSetup && _type != LogType.Log)
        {
            // Entry layout: counter, time, message and, if present, stack trace, on separate
            // lines; for example, the third warning starts with "[3] [" followed by the time.
            string _errorString = GetTimeFormat() + "\n" + _logString;
            if (_stackTrace.Length > 0)
            {
                _errorString += "\n" + _stackTrace;
            }

            if (_type == LogType.Warning)
            {
                warningCounter++;
                WriteLogLine(debugWarningWriter, GetFormatedCounter(warningCounter) + _errorString);
            }
            else
            {
                // Errors, asserts and exceptions share the error file and its counter.
                errorCounter++;
                WriteLogLine(debugErrorWriter, GetFormatedCounter(errorCounter) + _errorString);

                string _length = _logString + _stackTrace;
                if (_length.Length > MAX_CHAR_ERROR_CALL)
                {
                    _length = _length.Substring(0, MAX_CHAR_ERROR_CALL);
                }
            }
        }
    }

    public void WriteLogLine(TextWriter _writer, string _text)
    {
        // StreamWriter buffers its output, so written lines may reach disk only when the buffer
        // fills or the writer is closed.
        _writer.WriteLine(_text);
    }

    void CloseLogWriters()
    {
        // Close de writer
        debugWarningWriter.Close();
        debugErrorWriter.Close();
    }

    string GetTimeFormat()
    {
        // Uses DateTime.Now's default string, which follows the current culture's date and time
        // format.
        return "[" + System.DateTime.Now.ToString() + "]";
    }

    string GetFormatedCounter(int _count)
    {
        return "[" + _count.ToString() + "] ";
    }

    #endregion

    #region Gets

    /// <summary>
    /// The six debug flags are plain Inspector fields with getters and setters; nothing in this
    /// class reacts when they change.
    /// </summary>
    public bool GetShowEnemyHealth()
    {
        return showEnemyHealth;
    }

    public bool GetShowColliderVisuals()
    {
        return showColliderVisuals;
    }

    public bool GetLockerInShop()
    {
        return lockerInShop;
    }

    public bool GetShowRaftOwnership()
    {
        return showRaftOwnership;
    }

    public bool GetTrainingDummiesInGame()
    {
        return trainingDummiesInGame;
    }

    public bool GetDelayedGameOver()
    {
        return delayedGameOver;
    }

    #endregion

    #region Sets

    public void SetShowEnemyHealth(bool _on)
    {
        showEnemyHealth = _on;
    }

    public void SetShowColliderVisuals(bool _on)
    {
        showColliderVisuals = _on;
    }

    public void SetLockerInShop(bool _on)
    {
        lockerInShop = _on;
    }

    public void SetShowRaftOwnership(bool _on)
    {
        showRaftOwnership = _on;
    }

    public void SetTrainingDummiesInGame(bool _on)
    {
        trainingDummiesInGame = _on;
    }

    public void SetDelayedGameOver(bool _on)
    {
        delayedGameOver = _on;
    }

    #endregion
}
