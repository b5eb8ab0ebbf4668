/*
 * Boots the framework. Awake loads the two options assets from Resources into static properties
 * and spawns the custom manager prefabs as children. Start then moves the whole object into
 * DontDestroyOnLoad and unloads the scene it came from, and other managers read settings through
 * the static properties. The static helpers build version strings and platform codes, filter logs
 * by the configured level, convert between angles and vectors, and pick random values. The nested
 * Systems classes are serializable helpers that a component embeds and drives by calling methods
 * such as ProcessTimer or ProcessAnimation from its own update code.
 */
using DG.Tweening;
using Torrolin.Works.Editor;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;


namespace Torrolin.Works
{
    /// <summary>
    /// Telrifen is a Singleton that loads the options and initializes the custom managers set in them. This class also provides some core functions
    /// that can be used on any Telrifen project.
    /// </summary>
    public class Telrifen : Singleton<Telrifen>
    {
        /// <summary>
        /// Loaded once in Awake and kept static, so other managers read settings through
        /// Telrifen.Options and Telrifen.PlatformOptions.
        /// </summary>
        public static TelrifenOptionsObject Options { get; private set; }
        /// <summary>
        /// Supplies the running platform and its version number to GetPlatform, GetPlatformCode and
        /// GetPlatformVersion, and the handler prefab to APIManager.
        /// </summary>
        public static TelrifenPlatformOptionsObject PlatformOptions { get; private set; }

        public override void Awake()
        {
            base.Awake();

            // Resources.Load returns null when no asset of that name exists under a Resources
            // folder, which the check below reports.
            Options = Resources.Load<TelrifenOptionsObject>("Telrifen Options");
            PlatformOptions = Resources.Load<TelrifenPlatformOptionsObject>("Telrifen Platform Options");

            if(Options == null || PlatformOptions == null)
            {
                Debug.LogError("Please setup Telrifen using the Telrifen button on the menu bar! This will create the files to run and configure Telrifen.");
            }

            if(Options.CustomManagers != null)
            {
                if(Options.CustomManagers.Managers.Length > 0)
                {
                    foreach(GameObject _manager in Options.CustomManagers.Managers)
                    {
                        // Each prefab becomes a child of this object, so the DontDestroyOnLoad
                        // call in Start keeps the spawned managers alive as well.
                        Instantiate(_manager, transform);
                    }
                }
            }
        }

        void Start()
        {
            // The scene must be read before DontDestroyOnLoad, because that call moves the object
            // into the DontDestroyOnLoad scene and gameObject.scene would then point there.
            Scene _scene = gameObject.scene;
            DontDestroyOnLoad(gameObject);
            // Asynchronously unloads the scene this object started in, after the object has been
            // moved out of it.
            SceneManager.UnloadSceneAsync(_scene);
        }

        /// <summary>
        /// This is a coroutine, so it must be run through StartCoroutine. Unity's overloaded null
        /// check also skips objects that were destroyed during the wait.
        /// </summary>
        public static IEnumerator DestroyIfExists(GameObject _gameObject, float _time)
        {
            yield return new WaitForSeconds(_time);

            if(_gameObject != null)
            {
                Destroy(_gameObject);
            }
        }

        /// <summary>
        /// Needs a non-null GameObject because its name is read. Core.Log accepts null and also
        /// applies the logging level.
        /// </summary>
        public static void Log(string _message, GameObject _gameObject)
        {
            Debug.Log("<b>" + _gameObject.name + "</b>" + "\n" + _message);
        }

        /// <summary>
        /// Example: version "1.2" on Steam with platform version 3, in Demo mode under the editor,
        /// yields "1.2s3 demo debug". Normal mode adds no suffix.
        /// </summary>
        public static string GetCompiledVersion()
        {
            string _result = Application.version + GetPlatformCode() + GetPlatformVersion().ToString();

            switch(Singleton<ConfigManager>.Instance.GetMode())
            {
                case ConfigManager.ConfigMode.Demo:
                    _result += " demo";
                    break;
                case ConfigManager.ConfigMode.Showcase:
                    _result += " showcase";
                    break;
                case ConfigManager.ConfigMode.Beta:
                    _result += " beta";
                    break;
            }

            if(Singleton<ConfigManager>.Instance.GetDebug())
            {
                _result += " debug";
            }

            return _result;
        }

        public static Platforms GetPlatform()
        {
            return PlatformOptions.Platform;
        }

        public static string GetPlatformName()
        {
            return PlatformOptions.Platform.ToString();
        }

        /// <summary>
        /// Every Platforms member has a code here, so the "null" default survives only for an
        /// integer cast to the enum that matches no member.
        /// </summary>
        public static string GetPlatformCode()
        {
            string _code = "null";
            switch(PlatformOptions.Platform)
            {
                case Platforms.DRMFree:
                    _code = "f";
                    break;
                case Platforms.Steam:
                    _code = "s";
                    break;
                case Platforms.Epic:
                    _code = "egs";
                    break;
                case Platforms.GOG:
                    _code = "g";
                    break;
                case Platforms.Switch:
                    _code = "sw";
                    break;
                case Platforms.Xbox:
                    _code = "xb";
                    break;
                case Platforms.Playstation:
                    _code = "ps";
                    break;
                case Platforms.iOS:
                    _code = "i";
                    break;
                case Platforms.Android:
                    _code = "a";
                    break;
                case Platforms.Newgrounds:
                    _code = "ng";
                    break;
                case Platforms.OUYA:
                    _code = "o";
                    break;
            }

            return _code;
        }

        public static int GetPlatformVersion()
        {
            return PlatformOptions.Version;
        }

        public enum Platforms
        {
            DRMFree,
            Steam,
            Epic,
            GOG,
            Switch,
            Xbox,
            Playstation,
            iOS,
            Android,
            Newgrounds,
            OUYA
        }

        #region Core
        public static class Core
        {
            #region Logging
            /// <summary>
            /// Log prints only at level All, LogWarning prints at All or WarningsAndErrors, and
            /// LogError prints at any level except None.
            /// </summary>
            public static void Log(string _message, GameObject _gameObject = null)
            {
                if(Options.Logging.Level == Core.LoggingLevel.All)
                {
                    Debug.Log(GenerateLogMessage(_message, _gameObject));
                }
            }

            public static void LogWarning(string _message, GameObject _gameObject = null)
            {
                if(Options.Logging.Level == Core.LoggingLevel.All || Options.Logging.Level == Core.LoggingLevel.WarningsAndErrors)
                {
                    Debug.LogWarning(GenerateLogMessage(_message, _gameObject));
                }
            }

            public static void LogError(string _message, GameObject _gameObject = null)
            {
                if(Options.Logging.Level == Core.LoggingLevel.All || Options.Logging.Level == Core.LoggingLevel.WarningsAndErrors || Options.Logging.Level == Core.LoggingLevel.JustErrors)
                {
                    Debug.LogError(GenerateLogMessage(_message, _gameObject));
                }
            }

            /// <summary>
            /// Wraps the message in Unity rich-text tags for the Console, with the GameObject name
            /// in bold when one is given and the message on the next line.
            /// </summary>
            private static string GenerateLogMessage(string _message, GameObject _gameObject = null)
            {
                if(_gameObject != null)
                {
                    return "<b><color=#6D933C>Telrifen</color> " + _gameObject.name + "</b>" + "\n" + _message;
                }
                else
                {
                    return "<b><color=#6D933C>Telrifen</color></b>" + "\n" + _message;
                }
            }

            /// <summary>
            /// Ordered from most to least verbose, and each level still shows everything that the
            /// levels after it show.
            /// </summary>
            public enum LoggingLevel
            {
                All,
                WarningsAndErrors,
                JustErrors,
                None
            }
            #endregion
        }
        #endregion

        #region Math
        public static class Math
        {
            /// <summary>
            /// Measures the angle clockwise from +Y in degrees, from 0 up to 360. Atan2 takes (x,
            /// y) here, so (0,1) gives 0 and (1,0) gives 90. For negative x, Atan2 is negative and
            /// gets shifted by 360, so (-1,0) gives -90 + 360 = 270.
            /// </summary>
            public static float VectorToAngle(Vector2 _vector2)
            {
                if(_vector2.x < 0)
                {
                    return 360 - Mathf.Atan2(_vector2.x, _vector2.y) * Mathf.Rad2Deg * -1;
                }
                else
                {
                    return Mathf.Atan2(_vector2.x, _vector2.y) * Mathf.Rad2Deg;
                }
            }

            /// <summary>
            /// Inverse of VectorToAngle, returning a unit vector: 90 gives (1,0) and 180 gives
            /// (0,-1), up to float rounding.
            /// </summary>
            public static Vector2 AngleToVector(float _angle)
            {
                return new Vector2(Mathf.Sin(Mathf.Deg2Rad * _angle), Mathf.Cos(Mathf.Deg2Rad * _angle));
            }
        }
        #endregion

        #region Random
        public static class Random
        {
            public static bool Bool()
            {
                // The int overload of Range excludes its maximum, so this yields 0 or 1 with equal
                // chance.
                if(UnityEngine.Random.Range(0, 2) == 1)
                {
                    return true;
                }

                return false;
            }

            /// <summary>
            /// Returns either argument with even odds, using Bool.
            /// </summary>
            public static float Choose(float _firstValue, float _secondValue)
            {
                if(Bool())
                {
                    return _firstValue;
                }

                return _secondValue;
            }
        }
        #endregion

        #region Backend
        public class Systems
            {
                #region State Machine
                [System.Serializable]
                public class StateMachine
                {
                    [System.Serializable]
                    private class State
                    {
                        [Header("State")]
                        public string Name = "";
                        [Tooltip("How long should the state last? Set this to -1 to not use the state timer for this state.")]
                        public float StateTime = 1;
                        public UnityEvent OnStateEvent = new UnityEvent();
                    }

                    /// <summary>
                    /// When Enabled is false, ProcessTimer does nothing and CallState ignores every
                    /// swap, so the current state and the timer freeze.
                    /// </summary>
                    [Header("States")]
                    public bool Enabled = true;
                    [SerializeField]
                    State[] states;
                    [ReadOnly][SerializeField]
                    private string currentState = "";

                    [Header("Timer")]
                    [ReadOnly][SerializeField]
                    private float stateTimer = -1;
                    [SerializeField]
                    private bool timerUsesUnscaledTime;
                    [SerializeField]
                    private bool swapToRandomStateWhenTimerEnds = true;

                    /// <summary>
                    /// SwapRandomState tries up to 15 random picks before a final pass over the
                    /// states.
                    /// </summary>
                    const int RANDOM_ATTEMPTS = 16;

                    /// <summary>
                    /// Subtracts one frame's delta per call, so its owner should call it once per
                    /// frame. When the countdown reaches zero with random swapping off, the timer
                    /// keeps falling below zero and no state changes until SwapState or
                    /// SwapRandomState is called.
                    /// </summary>
                    public void ProcessTimer()
                    {
                        if(Enabled && stateTimer != -1)
                        {
                            if(timerUsesUnscaledTime)
                            {
                                stateTimer = stateTimer - Time.unscaledDeltaTime;
                            }
                            else
                            {
                                stateTimer = stateTimer - Time.deltaTime;
                            }

                            if(stateTimer <= 0)
                            {
                                if(swapToRandomStateWhenTimerEnds)
                                {
                                    SwapRandomState();
                                }
                            }
                        }
                    }

                    /// <summary>
                    /// Calls the first state whose Name matches, and an unknown name changes
                    /// nothing. The current state can be entered again, which reruns its event and
                    /// restarts its timer.
                    /// </summary>
                    public void SwapState(string _name)
                    {
                        foreach(State _state in states)
                        {
                            if(_state.Name == _name)
                            {
                                CallState(_state);
                                break;
                            }
                        }
                    }

                    public void SwapRandomState()
                    {
                        // With two or more states, a different state is sought. A single state is
                        // always entered again, and an empty array does nothing.
                        if(states.Length > 1)
                        {
                            int _attempts = RANDOM_ATTEMPTS;

                            while (_attempts > 0)
                            {
                                _attempts--;
                                if (_attempts > 0)
                                {
                                    State _state = states[UnityEngine.Random.Range(0, states.Length)];

                                    if (currentState != _state.Name)
                                    {
                                        CallState(_state);
                                        break;
                                    }
                                }

                                else
                                {
                                    // Reached on the last attempt, after every random pick landed
                                    // on the current state. This pass walks the states in array
                                    // order instead of picking randomly.
                                    foreach (State _state in states)
                                    {
                                        if (_state.Name != currentState)
                                        {
                                            CallState(_state);
                                        }
                                    }
                                }
                            }
                        }

                        else if(states.Length > 0)
                        {
                            CallState(states[0]);
                        }
                    }

                    /// <summary>
                    /// The event runs before the timer and name are updated, so listeners still
                    /// read the previous state through GetCurrentState. A swap made from inside a
                    /// listener is overwritten by the assignments that follow.
                    /// </summary>
                    private void CallState(State _state)
                    {
                        if(Enabled)
                        {
                            _state.OnStateEvent.Invoke();
                            stateTimer = _state.StateTime;
                            currentState = _state.Name;
                        }
                    }

                    public string GetCurrentState()
                    {
                        return currentState;
                    }
                }
                #endregion

                #region Panel System
                [System.Serializable]
                public class PanelSystem
                {
                    [System.Serializable]
                    private class Panel
                    {
                        public CanvasGroup CanvasGroup;
                        public bool LockCursor;
                        public string Name = "";
                    }

                    [Header("Panels")]
                    [SerializeField]
                    private string defaultPanelName = "";
                    [SerializeField]
                    private Panel[] panels;

                    [Header("Animations")]
                    [SerializeField]
                    private float openPanelTime = 0.5f;
                    [SerializeField]
                    private float closePanelTime = 0.5f;
                    [SerializeField]
                    private DG.Tweening.Ease openPanelEase;
                    [SerializeField]
                    private DG.Tweening.Ease closePanelEase;

                    /// <summary>
                    /// Hides every panel at once, with no tween, before showing the default, so the
                    /// default panel fades in from zero. An empty or unknown default leaves all
                    /// panels hidden.
                    /// </summary>
                    public void Setup()
                    {
                        foreach(Panel _panel in panels)
                        {
                            _panel.CanvasGroup.interactable = false;
                            _panel.CanvasGroup.blocksRaycasts = false;
                            _panel.CanvasGroup.alpha = 0;
                        }

                        DisplayPanel(defaultPanelName);
                    }

                    /// <summary>
                    /// Uses CanvasGroup.interactable as each panel's open flag. The named panel
                    /// opens only if it is closed, every other open panel closes, and panels
                    /// already in place are left alone, so repeating a call does not restart fades.
                    /// With an unknown name, all panels close and the cursor is left unchanged.
                    /// </summary>
                    public void DisplayPanel(string _name)
                    {
                        foreach(Panel _panel in panels)
                        {
                            if(_name == _panel.Name)
                            {
                                if(!_panel.CanvasGroup.interactable)
                                {
                                    _panel.CanvasGroup.interactable = true;
                                    _panel.CanvasGroup.blocksRaycasts = true;

                                    // DOKill stops any fade still running on this group before the
                                    // new one starts. SetUpdate(true) makes the fade independent
                                    // of Time.timeScale, so it still plays while the game is
                                    // paused.
                                    _panel.CanvasGroup.DOKill();
                                    _panel.CanvasGroup.DOFade(1f, openPanelTime).SetEase(openPanelEase).SetUpdate(true);

                                    // The cursor is set only when a panel actually opens, from
                                    // that panel's LockCursor setting; closing panels never
                                    // changes it.
                                    if(_panel.LockCursor)
                                    {
                                        Cursor.lockState = CursorLockMode.Locked;
                                        Cursor.visible = false;
                                    }
                                    else
                                    {
                                        Cursor.lockState = CursorLockMode.None;
                                        Cursor.visible = true;
                                    }
                                }
                            }
                            else
                            {
                                if(_panel.CanvasGroup.interactable)
                                {
                                    _panel.CanvasGroup.interactable = false;
                                    _panel.CanvasGroup.blocksRaycasts = false;

                                    _panel.CanvasGroup.DOKill();
                                    _panel.CanvasGroup.DOFade(0f, closePanelTime).SetEase(closePanelEase).SetUpdate(true);
                                }
                            }
                        }
                    }
                }
                #endregion

                [System.Serializable]
                public class SpriteAnimator
            {
                [System.Serializable]
                private class State
                {
                    public string Name = "";
                    [Space(10)]
                    public Sprite[] Frames;
                    [Tooltip("The time in seconds a frame should be.")]
                    public float FrameLength = 0.1f;
                    public bool Loop = true;
                    [Space(10)]
                    public FrameEvent[] Events;
                }

                [System.Serializable]
                private class FrameEvent
                {
                    public int Frame;
                    public UnityEvent OnFrame;
                }

                [Header("Sprite Animator")]
                [SerializeField]
                private SpriteRenderer spriteRenderer;
                [SerializeField]
                private bool useUnscaledTime;
                [SerializeField]
                private State[] states;
                /// <summary>
                /// Set by ChangeState, and null until the first state change.
                /// </summary>
                private State currentState;
                private int currentMaxFrames;
                private float currentFrameTimer;
                private int currentFrame;
                /// <summary>
                /// Maps frame index to event for the current state only, and is rebuilt on every
                /// state change.
                /// </summary>
                private Dictionary<int, UnityEvent> currentStateEvents = new Dictionary<int, UnityEvent>();
                /// <summary>
                /// Maps state name to array position, built lazily by IndexStates on the first
                /// ChangeState.
                /// </summary>
                private Dictionary<string, int> stateIndex = new Dictionary<string, int>();
                private bool indexed;

                /// <summary>
                /// Per-frame update, where the first call starts the first state in the array. The
                /// frame sprite is assigned on every call, even when no frame advances.
                /// </summary>
                public void ProcessAnimation()
                {
                    if(states.Length > 0)
                    {
                        if(currentState == null)
                        {
                            ChangeState(states[0].Name);
                        }

                        if(useUnscaledTime)
                        {
                            currentFrameTimer = currentFrameTimer - Time.unscaledDeltaTime;
                        }
                        else
                        {
                            currentFrameTimer = currentFrameTimer - Time.deltaTime;
                        }

                        if(currentFrameTimer <= 0)
                        {
                            // Adds the frame length instead of resetting, so any overshoot carries
                            // over: with FrameLength 0.1 and the timer at -0.02, it becomes 0.08.
                            // Only one frame advances per call, even if the elapsed time covers
                            // several frames.
                            currentFrameTimer = currentFrameTimer + currentState.FrameLength;
                            currentFrame++;

                            // At the end of the frames, a looping state wraps to 0 and a
                            // non-looping state stays on its last frame.
                            if(currentFrame >= currentMaxFrames)
                            {
                                if(currentState.Loop)
                                {
                                    currentFrame = 0;
                                }

                                else
                                {
                                    currentFrame = currentMaxFrames - 1;
                                }
                            }

                            // Events fire only when a frame is reached by advancing, so a frame-0
                            // event fires on a loop wrap but not when the state starts.
                            if(currentStateEvents.ContainsKey(currentFrame))
                            {
                                currentStateEvents[currentFrame].Invoke();
                            }
                        }

                        spriteRenderer.sprite = currentState.Frames[currentFrame]; 
                    }
                }

                /// <summary>
                /// Requesting the current state returns at once, unless _restart is true, in which
                /// case the state is set up again from frame 0. An unknown name leaves the current
                /// state as it is and logs through Core.Log.
                /// </summary>
                public void ChangeState(string _name, bool _restart = false)
                {
                    if(!indexed)
                    {
                        IndexStates();
                    }

                    if (currentState != null)
                    {
                        if (currentState.Name == _name)
                        {
                            if(_restart == true)
                            {
                                currentFrameTimer = currentState.FrameLength;
                                currentFrame = 0;
                            }

                            else
                            {
                                return;
                            }
                        }
                    }

                    if (stateIndex.ContainsKey(_name))
                    {
                        currentState = states[stateIndex[_name]];

                        currentStateEvents.Clear();
                        if (currentState.Events != null)
                        {
                            if (currentState.Events.Length > 0)
                            {
                                foreach (FrameEvent _event in currentState.Events)
                                {
                                    // Dictionary.Add throws on a repeated key, so each Frame value
                                    // within one state must be unique.
                                    currentStateEvents.Add(_event.Frame, _event.OnFrame);
                                }
                            }
                        }

                        currentMaxFrames = currentState.Frames.Length;

                        currentFrameTimer = currentState.FrameLength;
                        currentFrame = 0;
                    }
                    else
                    {
                        Core.Log("Animation state not found!");
                    }
                }

                public string GetCurrentStateName()
                {
                    if(currentState != null)
                    {
                        return currentState.Name;
                    }
                    else
                    {
                        return "";
                    }
                }

                /// <summary>
                /// State names must be unique, since a repeated name makes Add throw. Call this
                /// again after changing the states array at runtime, because ChangeState indexes
                /// only once.
                /// </summary>
                public void IndexStates()
                {
                    stateIndex.Clear();

                    for(int i = 0; i < states.Length; i++)
                    {
                        stateIndex.Add(states[i].Name, i);
                    }

                    indexed = true;
                }
            }
            }
            #endregion
        }
}
