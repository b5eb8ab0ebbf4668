/*
 * Builds and runs a width-by-height grid of raft cells. Each cell's type, phase, health, owner and
 * progress live in a networked SyncList that only the server writes, and those values are pushed
 * into the per-cell RaftController objects on every peer. Clients ask for changes through commands
 * that need no authority (build, destroy, set phase, set type); the server checks the index, edits
 * the list, and timed coroutines later expire ghost, flimsy and powder keg rafts or return action
 * phases to Idle. Any change to the list marks it dirty, and once the setup flag is true the
 * server schedules an RPC that copies the whole list into the controllers. Every frame each peer
 * also works out build colours for its locally owned players, while trinket effects are
 * rate-limited by counters that coroutines decrement after a cooldown.
 */
using Mirror;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

/// <summary>
/// Singleton component. A cell's grid index is column * height + row, because CreateAllRafts fills
/// each column bottom to top before moving right, so a step of ±1 reaches the cell above or below
/// and a step of ±height reaches the neighbouring column.
/// </summary>
public class RaftManager : NetworkBehaviour
{
    /// <summary>
    /// Set in Awake; if several instances wake, the last one wins.
    /// </summary>
    public static RaftManager Instance;
    public RaftController[] rafts;

    /// <summary>
    /// Per-cell state, one entry per grid index. Only the server adds entries (in CreateAllRafts),
    /// and every edit is a read-modify-write through the indexer, which is what raises OnDirty.
    /// </summary>
    [Header("Rafts")]
    public readonly SyncList<RaftValues> RaftGridValues = new SyncList<RaftValues>();

    [Header("Grid")]
    [SerializeField] private GameObject raft;
    /// <summary>
    /// Grid dimensions in cells. They fix rafts.Length and every neighbour calculation, and
    /// EnableStartingRaft's fixed offsets around the centre must stay inside them.
    /// </summary>
    [SerializeField] private int width = 5;
    [SerializeField] private int height = 5;
    /// <summary>
    /// World distance between neighbouring cells, used both to place rafts and to centre the
    /// holder.
    /// </summary>
    [SerializeField] private float raftSize = 0.5f;
    /// <summary>
    /// Inset for the border line corners; with -0.375 on a 5x5 grid the low corners sit at -0.625
    /// and the high ones at 4.625, relative to trans.position.
    /// </summary>
    [SerializeField] private float raftBorderOffset = -0.375f;
    /// <summary>
    /// Added to the middle index of the rafts array to choose the starting cell.
    /// </summary>
    [SerializeField] private int centerRaftOffset = 0;
    /// <summary>
    /// SyncVar that clients raise through CmdRaftsDirty; the server's Update consumes it, schedules
    /// one full refresh RPC and clears it. It starts true so the server sends a refresh on its
    /// first Update.
    /// </summary>
    [SyncVar] [SerializeField] private bool manualRaftsDirty = true;
    /// <summary>
    /// SyncVar that gates every refresh call. It becomes true only at the end of
    /// EnableStartingRaft, so no dirty notification reaches the controllers before the starting
    /// rafts exist.
    /// </summary>
    [SyncVar] [SerializeField] private bool setup = false;
    [SerializeField] private float raftBorderAppearTime = 0.25f;
    [SerializeField] private float raftBorderDisappearTime = 0.25f;

    [Header("Audio")]
    [SerializeField] private FMODAudio audioSafetyNet;
    [SerializeField] private FMODAudio audioRustyNail;
    [SerializeField] private FMODAudio audioRaftKit;

    [Header("Tweening")]
    [SerializeField] private Ease raftBorderAppearEase;
    [SerializeField] private Ease raftBorderDisappearEase;
    [SerializeField] private Material raftBorderMat;
    [SerializeField] private Material defaultMat;

    [Header("Other")]
    [SerializeField] private bool centerRaftGrid = true;
    /// <summary>
    /// Highlighted grid index per local player slot; -1 means none, and Start sets every slot to
    /// -1.
    /// </summary>
    [SerializeField] private int[] highlightIndexes = new int[4];

    // For Interaction Highlighting
    private RaftPlayerValues[] raftPlayerRefs = new RaftPlayerValues[MainManager.MAX_PLAYER_COUNT];
    private LineRenderer raftBorderLine;
    /// <summary>
    /// Scratch lists reused by SafetyNetProc, GetRandomAvailableRaftPosition and
    /// TryFishingRaftActivate; each is cleared before it is filled, so its contents only matter
    /// within one call.
    /// </summary>
    private List<RaftController> safetyNetRafts = new List<RaftController>();
    private List<RaftController> availableRafts = new List<RaftController>();
    /// <summary>
    /// At most one running expiry coroutine per grid index. RemoveRaftCoroutine must run before
    /// each Add, because Dictionary.Add throws on a duplicate key.
    /// </summary>
    private Dictionary<int, Coroutine> raftCoroutines = new Dictionary<int, Coroutine>();

    /// <summary>
    /// True while the border is shown or fading in; RevealRaftBorder uses it so a tween starts only
    /// when the state changes.
    /// </summary>
    private bool raftBorderActive = false;
    /// <summary>
    /// Count of procs started within the last cooldown window. TrinketProcCooldown decrements each
    /// one after TRINKET_PROC_COOLDOWN seconds, so the MAX_ constants cap how many can fire per 0.4
    /// seconds.
    /// </summary>
    private int safetyNetsActive = 0;
    private int rustyNailsActive = 0;
    private int turretShotsActive = 0;
    /// <summary>
    /// Last wave for which enemy hurt indexes were reset; -1 guarantees that the first real wave
    /// triggers a reset.
    /// </summary>
    private int waveNumber = -1;
    
    // Turret Audio Values
    private float turretSoundTime = 0f;
    /// <summary>
    /// Pending turret sound count: CallBulletShoot plays a sound only while this is zero or below
    /// and then increments it, and TurretSoundLogic removes one each time its timer expires.
    /// </summary>
    private int turretSounds = 0;

    // Variables For Accessing
    private Transform trans = null;
    private Material raftMat = null;
    /// <summary>
    /// Recomputed every frame in RaftUpdateLogic; true when no cell holds a type other than Null.
    /// </summary>
    private bool emptyRaftGrid = true;
    /// <summary>
    /// Refreshed every frame from MainManager.
    /// </summary>
    private bool isLocalSinglePlayer = false;

    // Constants
    private const float TRINKET_PROC_COOLDOWN = 0.4f;
    private const int MAX_SAFETY_NETS = 5;
    private const int MAX_RUSTY_NAILS = 7;
    private const int MAX_TURRET_SHOTS = 18;
    private const float TURRET_SOUND_TIME = 0.05f;
    private const float TURRET_SOUND_MAX = 6f;
    /// <summary>
    /// Flimsy raft lifetime before trinket scaling; ghost rafts last a fifth of it, 5 seconds.
    /// </summary>
    private const float FLIMSY_RAFT_BASE_DESTROY_TIME = 25f;
    private const float POWDER_KEG_DESTROY_TIME = 8f;
    /// <summary>
    /// Progress added per second of charging: 1 / 0.0025 means a full charge takes 400 seconds
    /// outside the safe biome.
    /// </summary>
    private const float ROBOTO_RAFT_CHARGE_RATE = 0.0025f;

    public const float BUDDY_RAFT_SPEED_BOOST = 2f;

    private void Awake()
    {
        Instance = this;
        // Cached because CreateAllRafts and the border setup read it many times.
        trans = transform;
    }

    /// <summary>
    /// The order matters. The rafts must exist and the holder must be centred before the border
    /// corners are taken from trans.position. The server must have filled RaftGridValues in
    /// CreateAllRafts before EnableStartingRaft indexes into it.
    /// </summary>
    private void Start()
    {
        // Setting Important Values
        raftBorderLine = GetComponent<LineRenderer>();
        for (int i = 0; i < highlightIndexes.Length; i++)
            highlightIndexes[i] = -1;

        for (int i = 0; i < MainManager.MAX_PLAYER_COUNT; i++)
            raftPlayerRefs[i] = new RaftPlayerValues();

        CreateAllRafts();
        SetupRaftBorderLines();

        if (isServer)
            EnableStartingRaft();

        // Asks for a refresh; it does nothing while setup is still false on this peer.
        CallCmdRaftsDirty();

        if (GameManager.Instance != null)
            GameManager.Instance.SetRaftScreenDimensions(raftSize * width, raftSize * height);

        // Runs the periodic work; the loop checks isServer, so on a pure client it only waits.
        StartCoroutine(SlowUpdate());
    }

    public override void OnStartServer()
    {
        // The server answers its own list edits by broadcasting a refresh.
        base.OnStartServer();
        RaftGridValues.OnDirty += CallRpcRaftsDirty;
    }

    public override void OnStartClient()
    {
        base.OnStartClient();
        // A client asks for a refresh shortly after it starts, and again whenever its copy of the
        // list changes.
        Invoke(nameof(CallCmdRaftsDirty), 0.025f);
        RaftGridValues.OnDirty += CallCmdRaftsDirty;
    }

    /// <summary>
    /// Creates width * height raft objects under this transform, column by column. With height 5,
    /// column i and row j get index i * 5 + j and local position (i * raftSize, j * raftSize). Only
    /// the server appends a Null entry per cell; clients receive the list by sync, so their
    /// RaftGridValues can be shorter than rafts for a while. Centring uses integer halves: with
    /// width 5 and raftSize 0.5 the holder moves to (-1, -1), which puts cell 12 at the world
    /// origin.
    /// </summary>
    private void CreateAllRafts()
    {
        // Variable For Battle Sim
        rafts = new RaftController[width * height];

        int rafIndex = 0;
        // One material copy shared by every raft, so changes to raftMat reach all of them without
        // changing defaultMat.
        raftMat = new Material(defaultMat);

        for (int i = 0; i < width; i++)
        {
            for (int j = 0; j < height; j++)
            {
                // Raft Offset
                Vector2 offset = new Vector3(i * raftSize, j * raftSize);

                // Creating Raft Object
                GameObject raftObj = Instantiate(raft, trans);
                RaftController raftCont = raftObj.GetComponent<RaftController>();

                // Setting Raft Object Name
                raftCont.gameObject.name = "Raft Object " + rafIndex;

                // Setting Up Raft Values On Controller
                raftCont.SetupRaft(rafIndex, raftMat);

                // Setting Starting Position
                raftCont.GetTransform().localPosition = offset;
                raftCont.SetLayeringOrder();

                // Setting The Raft For Battle Sim
                rafts[rafIndex] = raftCont;
                rafIndex++;

                // Setting Up Grid Values
                if (isServer)
                {
                    RaftValues raftValues = new RaftValues(RaftType.Null);
                    RaftGridValues.Add(raftValues);
                }
            }
        }

        // Centering Raft Holder
        if (centerRaftGrid)
            trans.position = -new Vector3((width / 2) * raftSize, (height / 2) * raftSize);
    }

    /// <summary>
    /// Fills the opening block around the centre index with Default rafts. With a GameManager it
    /// covers rows centre-2 to centre+2 in columns centre-2 to centre+2; on a 5x5 grid with centre
    /// 12 that is indices 0 to 24, the whole grid. Without one it covers rows centre-1 to centre+1
    /// in the centre column, the column to its left and the two to its right. ResetRaft does no
    /// bounds check, so these offsets must fit the grid. Setting setup last opens the refresh path.
    /// </summary>
    [Server]
    private void EnableStartingRaft()
    {
        int midIndex = GetCenterRaftIndex();

        if (GameManager.Instance != null)
        {
            // Starting Raft Setup
            ResetRaft(midIndex, RaftType.Default);
            ResetRaft(midIndex + 1, RaftType.Default);
            ResetRaft(midIndex - 1, RaftType.Default);
            ResetRaft(midIndex - 2, RaftType.Default);
            ResetRaft(midIndex + 2, RaftType.Default);

            ResetRaft(midIndex - height, RaftType.Default);
            ResetRaft(midIndex - height + 1, RaftType.Default);
            ResetRaft(midIndex - height - 1, RaftType.Default);
            ResetRaft(midIndex - height - 2, RaftType.Default);
            ResetRaft(midIndex - height + 2, RaftType.Default);

            ResetRaft(midIndex + height, RaftType.Default);
            ResetRaft(midIndex + height + 1, RaftType.Default);
            ResetRaft(midIndex + height - 1, RaftType.Default);
            ResetRaft(midIndex + height + 2, RaftType.Default);
            ResetRaft(midIndex + height - 2, RaftType.Default);

            ResetRaft(midIndex + height * 2, RaftType.Default);
            ResetRaft(midIndex + height * 2 + 1, RaftType.Default);
            ResetRaft(midIndex + height * 2 - 1, RaftType.Default);
            ResetRaft(midIndex + height * 2 + 2, RaftType.Default);
            ResetRaft(midIndex + height * 2 - 2, RaftType.Default);

            ResetRaft(midIndex - height * 2, RaftType.Default);
            ResetRaft(midIndex - height * 2 + 1, RaftType.Default);
            ResetRaft(midIndex - height * 2 - 1, RaftType.Default);
            ResetRaft(midIndex - height * 2 + 2, RaftType.Default);
            ResetRaft(midIndex - height * 2 - 2, RaftType.Default);
        }
        else
        {
            // Starting Raft Setup
            ResetRaft(midIndex, RaftType.Default);
            ResetRaft(midIndex + 1, RaftType.Default);
            ResetRaft(midIndex - 1, RaftType.Default);
            
            ResetRaft(midIndex - height, RaftType.Default);
            ResetRaft(midIndex - height + 1, RaftType.Default);
            ResetRaft(midIndex - height - 1, RaftType.Default);

            ResetRaft(midIndex + height, RaftType.Default);
            ResetRaft(midIndex + height + 1, RaftType.Default);
            ResetRaft(midIndex + height - 1, RaftType.Default);
            
            ResetRaft(midIndex + height * 2, RaftType.Default);
            ResetRaft(midIndex + height * 2 + 1, RaftType.Default);
            ResetRaft(midIndex + height * 2 - 1, RaftType.Default);
        }

        setup = true;
        CallCmdRaftsDirty();
    }

    #region Debug
    /// <summary>
    /// Any client may call these debug commands because requiresAuthority is false; each one walks
    /// the list and then asks for a refresh.
    /// </summary>
    [Command(requiresAuthority = false)]
    public void CmdEnableAllRafts()
    {
        Debug.Log("All rafts have been enabled!");

        for (int i = 0; i < RaftGridValues.Count; i++)
            ResetRaft(i, RaftType.Default);

        CallCmdRaftsDirty();
    }

    [Command(requiresAuthority = false)]
    public void CmdDisableAllRafts()
    {
        Debug.Log("All rafts have been disabled!");

        for (int i = 0; i < RaftGridValues.Count; i++)
            ResetRaft(i, RaftType.Null);

        CallCmdRaftsDirty();
    }

    /// <summary>
    /// Goes through DestroyRaft rather than ResetRaft, so lost-raft stats, destroy effects and
    /// trinket procs all fire for each cell that held a raft.
    /// </summary>
    [Command(requiresAuthority = false)]
    public void CmdDestroyAllRafts()
    {
        Debug.Log("All rafts have been destroyed!");

        for (int i = 0; i < rafts.Length; i++)
        {
            if (RaftGridValues[i].Type != RaftType.Null)
                DestroyRaft(i, EnemyType.Other, rafts[i].GetTransform().position);
        }

        CallCmdRaftsDirty();
    }

    /// <summary>
    /// Clears every cell, then rebuilds the opening block; EnableStartingRaft sends the refresh
    /// request.
    /// </summary>
    [Command(requiresAuthority = false)]
    public void CmdResetRafts()
    {
        for (int i = 0; i < RaftGridValues.Count; i++)
            ResetRaft(i, RaftType.Null);

        EnableStartingRaft();
    }
    #endregion

    /// <summary>
    /// Makes the border fully transparent first, so it stays hidden until RevealRaftBorder fades it
    /// in. The five points form a closed rectangle whose last point repeats the first. Each corner
    /// is trans.position offset by -1 - raftBorderOffset on the low side, or by width or height +
    /// raftBorderOffset on the high side.
    /// </summary>
    private void SetupRaftBorderLines()
    {
        raftBorderMat.color = new Color(raftBorderMat.color.r, raftBorderMat.color.g, raftBorderMat.color.b, 0f);
        raftBorderLine.SetPosition(0, trans.position + new Vector3(-1 - raftBorderOffset, -1 - raftBorderOffset));
        raftBorderLine.SetPosition(1, trans.position + new Vector3(-1 - raftBorderOffset, height + raftBorderOffset));
        raftBorderLine.SetPosition(2, trans.position + new Vector3(width + raftBorderOffset, height + raftBorderOffset));
        raftBorderLine.SetPosition(3, trans.position + new Vector3(width + raftBorderOffset, -1 - raftBorderOffset));
        raftBorderLine.SetPosition(4, trans.position + new Vector3(-1 - raftBorderOffset, -1 - raftBorderOffset));
    }

    #region NetworkRaft
    /// <summary>
    /// Both wrappers do nothing until setup is true, so the list additions in CreateAllRafts and
    /// the edits in EnableStartingRaft send no refresh traffic.
    /// </summary>
    public void CallCmdRaftsDirty()
    {
        if (setup)
            CmdRaftsDirty();
    }
    public void CallRpcRaftsDirty()
    {
        if (setup)
            RpcRaftsDirty();
    }

    /// <summary>
    /// Only raises the SyncVar flag. The server's Update turns it into one delayed RpcRaftsDirty,
    /// so many requests in one frame collapse into a single refresh.
    /// </summary>
    [Command(requiresAuthority = false)]
    public void CmdRaftsDirty()
    {
        manualRaftsDirty = true;
    }

    /// <summary>
    /// Copies every list entry into its RaftController; the receiving peer needs rafts and
    /// RaftGridValues to be the same length.
    /// </summary>
    [ClientRpc]
    private void RpcRaftsDirty()
    {
        if (setup)
        {
            for (int i = 0; i < rafts.Length; i++)
                rafts[i].UpdateRaftValues(RaftGridValues[i]);
        }
    }

    /// <summary>
    /// Builds or upgrades one cell on the server. It acts only when the index is valid and the
    /// requested type differs from the current one; otherwise raftBuilt stays false and the
    /// requesting player is told so. A player index of -1 or a cost of -1, as the safety net
    /// passes, means no verification reply is sent.
    /// </summary>
    [Command(requiresAuthority = false)]
    public void CmdBuildNewRaft(RaftType _raftType, int _gridIndex, int _playerIndex, float _raftCost, float _playerPosX, SpecialRaftBuildType _specialRaftBuildType)
    {
        bool raftBuilt = false;
        int statIndex = 0;
        PlayerBase playerRef = null;

        // statIndex stays 0 when no player is given or found, so stats and trinket counts then use
        // index 0.
        if (_playerIndex != -1)
        {
            playerRef = MainManager.Instance.TryGetPlayer(_playerIndex);
            if (playerRef != null)
                statIndex = playerRef.GetStatIndex();
        }

        if (IsValidGridIndex(_gridIndex) && RaftGridValues[_gridIndex].Type != _raftType)
        {
            raftBuilt = true;
            int squadCount = 0;

            if (TrinketManager.Instance != null)
            {
                // Trinkets
                squadCount = TrinketManager.Instance.GetTrinketCount(statIndex, TrinketType.QuanityWood);
            }

            // Counted as a new raft only when the cell was empty; upgrades are not counted here.
            if (GameStatsManager.Instance != null && RaftGridValues[_gridIndex].Type == RaftType.Null)
                GameStatsManager.Instance.AddRaftsBuilt(statIndex);

            // Ghost and flimsy rafts start an expiry timer; any earlier timer on the cell is
            // stopped first.
            if (_raftType == RaftType.Ghost)
            {
                RemoveRaftCoroutine(_gridIndex);
                raftCoroutines.Add(_gridIndex, StartCoroutine(DestroyGhostRaft(_gridIndex)));
            }
            else if (_raftType == RaftType.Flimsy)
            {
                RemoveRaftCoroutine(_gridIndex);
                raftCoroutines.Add(_gridIndex, StartCoroutine(DestroyFlimsyRaft(_gridIndex, squadCount)));
            }
            else if (_raftType != RaftType.Default && GameStatsManager.Instance != null)
            {
                GameStatsManager.Instance.AddSuperRaftsBuilt(statIndex);
                // MysteryWood chance: the hyperbolic curve of the trinket count with 0.18 is
                // compared with a uniform roll. On success the type becomes a random super raft
                // type and the effect is tagged MysteryWood. The super raft stat is counted before
                // the swap.
                if (TrinketManager.Instance != null && TrinketManager.EquationHyperbolicUp(TrinketManager.Instance.GetTrinketCount(statIndex, TrinketType.MysteryWood), 0.18f, false) > Random.Range(0f, 1f))
                {
                    _raftType = ContentManager.Instance.GetRandomSuperRaftType(false, false);
                    _specialRaftBuildType = SpecialRaftBuildType.MysteryWood;
                }
            }

            // Checked after the MysteryWood swap, so a powder keg chosen by the swap still gets
            // its 8 second timer.
            if (_raftType == RaftType.PowderKeg)
            {
                RemoveRaftCoroutine(_gridIndex);
                raftCoroutines.Add(_gridIndex, StartCoroutine(DestroyPowderKegRaft(_gridIndex)));
            }

            // Applies the content health for the final type and stores statIndex as the cell's
            // player index.
            SetupRaft(_gridIndex, _raftType, statIndex);

            // The server plays the effect itself. The RPC carries the server's room index so that
            // peers in the same room, the host's own client among them, skip a second playback.
            int roomIndex = MainManager.Instance.GetLocalRoomIndex();
            rafts[_gridIndex].PlayBuildRaftEffect(_raftType, _playerPosX, _specialRaftBuildType);
            RpcPlayBuildRaftEffect(roomIndex, _gridIndex, _raftType, _playerPosX, _specialRaftBuildType);
        }

        if (playerRef != null && _raftCost != -1f)
            playerRef.TRpcVerifyRaftBuilt(raftBuilt, _raftType, _raftCost);
    }

    /// <summary>
    /// Handles a hit on a cell. A Metal raft with more than 1 health loses one point and survives
    /// unless _fullDestroyMetal is set; for example, health 3 survives two hits and is destroyed by
    /// the third. A Ready computer raft switches to Action, which starts its shock, and a powder
    /// keg explodes on every peer; both are still destroyed afterwards.
    /// </summary>
    [Command(requiresAuthority = false)]
    public void CmdDestroyRaft(int _gridIndex, EnemyType _type, Vector3 _pos, bool _fullDestroyMetal = false)
    {
        if (IsValidGridIndex(_gridIndex))
        {
            bool destroyRaft = true;

            if (!_fullDestroyMetal && GetRaftType(_gridIndex) == RaftType.Metal && GetRaftHealth(_gridIndex) > 1)
            {
                SetRaftHealth(_gridIndex, GetRaftHealth(_gridIndex) - 1);
                destroyRaft = false;
            }

            if (GetRaftType(_gridIndex) == RaftType.Computer && GetRaftPhase(_gridIndex) == RaftPhase.Ready)
            {
                SetRaftPhase(_gridIndex, RaftPhase.Action);
            }
            else if (GetRaftType(_gridIndex) == RaftType.PowderKeg)
            {
                RpcSpawnPowderKegExplosion(_gridIndex);
            }

            if (destroyRaft)
                DestroyRaft(_gridIndex, _type, _pos);
        }
    }

    /// <summary>
    /// Does nothing on an empty cell. Otherwise it counts the loss, stops any expiry coroutine, and
    /// broadcasts destroy effects using the type read before ResetRaft clears it. In a game it then
    /// rolls the trinket procs: a safety net attempt for local slot 0, and a rusty nail burst whose
    /// chance follows the squad's nail count.
    /// </summary>
    [Server]
    public void DestroyRaft(int _gridIndex, EnemyType _type, Vector3 _pos)
    {
        if (GetRaftType(_gridIndex) != RaftType.Null)
        {
            if (GameStatsManager.Instance != null)
                GameStatsManager.Instance.IncrementRaftsLost();

            RemoveRaftCoroutine(_gridIndex);
            PoolManager.Instance.RpcRaftDestroyEffects(GetRaftType(_gridIndex), _type, _pos);
            ResetRaft(_gridIndex, RaftType.Null);

            // Trinkets
            if (GameManager.Instance != null)
            {
                SafetyNetProc(0);
                int squadCount = TrinketManager.Instance.GetTrinketSquadCount(TrinketType.RustyNails);
                int playerCount = MainManager.Instance.GetPlayerCount();
                if (Random.Range(0f, 1f) < TrinketManager.SquadEquationHyperbolicUp(playerCount, squadCount, 0.15f, false))
                    RustyNailProc(_gridIndex);
            }
        }
    }

    [ClientRpc]
    private void RpcPlayBuildRaftEffect(int _roomIndex, int _raftIndex, RaftType _raftState, float _playerPosX, SpecialRaftBuildType _specialRaftBuildType)
    {
        // Skipped on peers whose local room index matches the server's, because the server has
        // already played it.
        if (_roomIndex != MainManager.Instance.GetLocalRoomIndex())
            rafts[_raftIndex].PlayBuildRaftEffect(_raftState, _playerPosX, _specialRaftBuildType);
    }
    #endregion

    #region RaftGetters
    public float GetRaftSize()
    {
        return raftSize;
    }

    public int GetGridHeight()
    {
        return height;
    }

    public int GetGridWidth()
    {
        return width;
    }

    /// <summary>
    /// Middle of the array plus centerRaftOffset; 25 rafts give floor(12.5) = 12.
    /// </summary>
    public int GetCenterRaftIndex()
    {
        return Mathf.FloorToInt(rafts.Length / 2f) + centerRaftOffset;
    }

    /// <summary>
    /// True for the centre and the four corners: 0 (bottom of the first column), height - 1 (its
    /// top), width * height - height and width * height - 1 (bottom and top of the last column). On
    /// a 5x5 grid these are 12, 0, 4, 20 and 24. They are where building may begin when the grid is
    /// empty.
    /// </summary>
    public bool GetGridIndexCornerMiddle(int _gridIndex)
    {
        // Checks all areas rafts can be placed on a corner raft
        if (_gridIndex == GetCenterRaftIndex() || _gridIndex == 0 || _gridIndex == height - 1 || _gridIndex == (width * height) - 1 || _gridIndex == (width * height) - height)
            return true;

        return false;
    }

    /// <summary>
    /// These getters read the synchronised list and throw when the index is beyond its current
    /// length.
    /// </summary>
    public int GetRaftPlayerIndex(int _gridIndex)
    {
        return RaftGridValues[_gridIndex].PlayerIndex;
    }

    public RaftType GetRaftType(int _gridIndex)
    {
        return RaftGridValues[_gridIndex].Type;
    }

    public RaftPhase GetRaftPhase(int _gridIndex)
    {
        return RaftGridValues[_gridIndex].Phase;
    }

    public int GetRaftHealth(int _gridIndex)
    {
        return RaftGridValues[_gridIndex].Health;
    }

    public float GetRaftProgress(int _gridIndex)
    {
        return RaftGridValues[_gridIndex].Progress;
    }

    public Vector2 GetRandomRaftPosition()
    {
        // Any cell, empty or not.
        return rafts[Random.Range(0, rafts.Length)].GetTransform().position;
    }

    public Transform GetRandomRaftTransform()
    {
        return rafts[Random.Range(0, rafts.Length)].GetTransform();
    }

    /// <summary>
    /// Chooses among non-empty cells only, and returns Vector2.zero when every cell is empty.
    /// </summary>
    public Vector2 GetRandomAvailableRaftPosition()
    {
        // Finding Rafts To Target
        availableRafts.Clear();
        for (int i = 0; i < rafts.Length; i++)
        {
            if (GetRaftType(i) != RaftType.Null)
                availableRafts.Add(rafts[i]);
        }

        // Don't Return False Position
        if (availableRafts.Count > 0)
            return availableRafts[Random.Range(0, availableRafts.Count)].GetTransform().position;

        return Vector2.zero;
    }

    /// <summary>
    /// Nearest non-empty cell by SmartDistance; when every cell is empty, index stays 0 and cell
    /// 0's transform is returned.
    /// </summary>
    public Transform GetClosestRaftTransform(Vector2 _pos)
    {
        float dist = Mathf.Infinity;
        int index = 0;

        for (int i = 0; i < rafts.Length; i++)
        {
            if (GetRaftType(i) != RaftType.Null)
            {
                float calcDist = ((Vector2)rafts[i].GetTransform().position).SmartDistance(_pos);
                if (calcDist < dist)
                {
                    dist = calcDist;
                    index = i;
                }
            }
        }

        return rafts[index].GetTransform();
    }

    /// <summary>
    /// Nearest cell the local player can build on (when _empty is true, an empty cell that passes
    /// CheckIfAbleToBuildOnBlank) or upgrade (when _empty is false), limited to cells within
    /// _rangeCheck.Range of its position. The range is squared because it is compared with
    /// SmartDistance. Returns null when no cell qualifies.
    /// </summary>
    public RaftController GetClosestRaftToBuild(bool _empty, Vector2 _pos, RangeCheck _rangeCheck, int _localIndex)
    {
        float dist = Mathf.Infinity;
        int index = -1;

        for (int i = 0; i < rafts.Length; i++)
        {
            if ((_empty && GetRaftType(i) == RaftType.Null && rafts[i].CheckIfAbleToBuildOnBlank(_localIndex)) ||
                (!_empty && GetRaftType(i) != RaftType.Null && rafts[i].CheckIfAbleToUpgradeRaft(_localIndex)))
            {
                float calcDist = ((Vector2)rafts[i].GetTransform().position).SmartDistance(_pos);
                if (((Vector2)rafts[i].GetTransform().position).SmartDistance(_rangeCheck.Position) < Mathf.Pow(_rangeCheck.Range, 2) && calcDist < dist)
                {
                    dist = calcDist;
                    index = i;
                }
            }
        }

        if (index == -1)
            return null;

        return rafts[index];
    }

    public bool GetEmptyRaftGrid()
    {
        return emptyRaftGrid;
    }

    private bool IsValidGridIndex(int _gridIndex)
    {
        // Checks both lengths because a client's synced list can be shorter than rafts; every
        // command that takes an index from a client calls this first.
        return rafts != null && _gridIndex >= 0 && _gridIndex < rafts.Length && _gridIndex < RaftGridValues.Count;
    }

    public bool CheckSomeoneIsBuilding()
    {
        // Walks player indexes 0 to GetAllPlayers().Count - 1 and returns true on the first one in
        // build mode.
        for (int i = 0; i < MainManager.Instance.GetAllPlayers().Count; i++)
        {
            if (MainManager.Instance.TryGetPlayer(i) != null && MainManager.Instance.TryGetPlayer(i).GetCommandState() == CommandState.Build)
                return true;
        }

        return false;
    }

    public bool GetTurretRaftsCanShoot()
    {
        // False while 18 turret shots are inside the cooldown window.
        return turretShotsActive < MAX_TURRET_SHOTS;
    }

    public int GetRaftTypesActive(RaftType _raftType)
    {
        // Counts the cells of one type by scanning the whole list.
        int raftAmount = 0;

        for (int i = 0; i < rafts.Length; i++)
        {
            if (GetRaftType(i) == _raftType)
                raftAmount++;
        }

        return raftAmount;
    }

    public bool GetIsLocalSinglePlayer()
    {
        return isLocalSinglePlayer;
    }
    #endregion

    #region RaftSetters
    /// <summary>
    /// Turns a cell into a bare raft of the given type: Idle phase, health 1, no progress. The
    /// value is copied out, changed and written back through the indexer, and that write is what
    /// the SyncList records as a change.
    /// </summary>
    public void ResetRaft(int _gridIndex, RaftType _raftType, int _playerIndex = -1)
    {
        RaftValues rv = RaftGridValues[_gridIndex];
        rv.Type = _raftType;
        rv.Phase = RaftPhase.Idle;
        rv.Health = 1;
        rv.PlayerIndex = _playerIndex;
        rv.Progress = 0f;
        RaftGridValues[_gridIndex] = rv;
    }

    /// <summary>
    /// Like ResetRaft, except that health comes from the type's content entry, so a raft starts
    /// with its full content health; real builds use this path.
    /// </summary>
    public void SetupRaft(int _gridIndex, RaftType _raftType, int _playerIndex = -1)
    {
        RaftContentObject raftContent = ContentManager.Instance.GetRaftOfType(_raftType);
        RaftValues rv = RaftGridValues[_gridIndex];
        rv.Type = _raftType;
        rv.Phase = RaftPhase.Idle;
        rv.Health = raftContent.Health;
        rv.PlayerIndex = _playerIndex;
        rv.Progress = 0f;
        RaftGridValues[_gridIndex] = rv;
    }

    [Command(requiresAuthority = false)]
    public void CmdSetRaftType(int _index, RaftType _raftType)
    {
        // If the cell holds a powder keg, changing its type first sets off the explosion; this is
        // how an expired keg explodes as it becomes PowderKegEmpty. The freeze sound plays only on
        // a change into Frozen.
        if (!IsValidGridIndex(_index))
            return;

        if (GetRaftType(_index) == RaftType.PowderKeg)
            RpcSpawnPowderKegExplosion(_index);

        if (_raftType == RaftType.Frozen && GetRaftType(_index) != RaftType.Frozen)
            RpcPlayFrozenSound();

        SetRaftType(_index, _raftType);
    }

    /// <summary>
    /// Changes only the type; phase, health, progress and owner keep their values.
    /// </summary>
    [Server]
    public void SetRaftType(int _gridIndex, RaftType _raftType)
    {
        RaftValues rv = RaftGridValues[_gridIndex];
        rv.Type = _raftType;
        RaftGridValues[_gridIndex] = rv;
    }

    [Command(requiresAuthority = false)]
    public void CmdSetRaftPhase(int _index, RaftPhase _raftPhase)
    {
        if (!IsValidGridIndex(_index))
            return;

        SetRaftPhase(_index, _raftPhase);
    }

    /// <summary>
    /// Every phase change goes through RaftPhaseActions, so entering Action starts the matching
    /// timer.
    /// </summary>
    [Server]
    public void SetRaftPhase(int _gridIndex, RaftPhase _raftPhase)
    {
        RaftValues rv = RaftGridValues[_gridIndex];
        rv.Phase = _raftPhase;
        RaftGridValues[_gridIndex] = rv;
        RaftPhaseActions(_gridIndex);
    }

    /// <summary>
    /// Leaves rafts that are Ready or in Action untouched, so repeated hi-fives do not restart
    /// their timers.
    /// </summary>
    [Server]
    public void SetRaftPhaseIfIdle(int _gridIndex, RaftPhase _raftPhase)
    {
        if (GetRaftPhase(_gridIndex) == RaftPhase.Idle)
        {
            RaftValues rv = RaftGridValues[_gridIndex];
            rv.Phase = _raftPhase;
            RaftGridValues[_gridIndex] = rv;
            RaftPhaseActions(_gridIndex);
        }
    }

    /// <summary>
    /// Applies the phase to Buddy rafts on the cell and its eight neighbours. The modulo tests stop
    /// steps from wrapping between columns: a -1 step needs the cell to be above row 0, a +1 step
    /// needs it to be below the top row, and the diagonal tests reduce to the same row checks. For
    /// example, on a 5x5 grid index 4 (top of column 0) skips index 5, the bottom of column 1.
    /// </summary>
    [Command(requiresAuthority = false)]
    public void CmdSetNearbyBuddyRaftsHiFive(int _gridIndex, RaftPhase _raftPhase)
    {
        if (!IsValidGridIndex(_gridIndex))
            return;

        if (rafts[_gridIndex].GetRaftType() == RaftType.Buddy)
            SetRaftPhaseIfIdle(_gridIndex, _raftPhase);
        if (_gridIndex - 1 >= 0 && rafts[_gridIndex - 1].GetRaftType() == RaftType.Buddy && _gridIndex % height != 0)
            SetRaftPhaseIfIdle(_gridIndex - 1, _raftPhase);
        if (_gridIndex + 1 < rafts.Length && rafts[_gridIndex + 1].GetRaftType() == RaftType.Buddy && (_gridIndex + 1) % height != 0)
            SetRaftPhaseIfIdle(_gridIndex + 1, _raftPhase);
        if (_gridIndex - height >= 0 && rafts[_gridIndex - height].GetRaftType() == RaftType.Buddy)
            SetRaftPhaseIfIdle(_gridIndex - height, _raftPhase);
        if (_gridIndex + height < rafts.Length && rafts[_gridIndex + height].GetRaftType() == RaftType.Buddy)
            SetRaftPhaseIfIdle(_gridIndex + height, _raftPhase);
        if (_gridIndex + height - 1 < rafts.Length && rafts[_gridIndex + height - 1].GetRaftType() == RaftType.Buddy && (_gridIndex + height) % height != 0)
            SetRaftPhaseIfIdle(_gridIndex + height - 1, _raftPhase);
        if (_gridIndex + height + 1 < rafts.Length && rafts[_gridIndex + height + 1].GetRaftType() == RaftType.Buddy && (_gridIndex + height + 1) % height != 0)
            SetRaftPhaseIfIdle(_gridIndex + height + 1, _raftPhase);
        if (_gridIndex - height - 1 >= 0 && rafts[_gridIndex - height - 1].GetRaftType() == RaftType.Buddy && (_gridIndex - height) % height != 0)
            SetRaftPhaseIfIdle(_gridIndex - height - 1, _raftPhase);
        if (_gridIndex - height + 1 >= 0 && rafts[_gridIndex - height + 1].GetRaftType() == RaftType.Buddy && (_gridIndex - height + 1) % height != 0)
            SetRaftPhaseIfIdle(_gridIndex - height + 1, _raftPhase);
    }

    [Server]
    public void SetRaftHealth(int _gridIndex, int _health)
    {
        RaftValues rv = RaftGridValues[_gridIndex];
        rv.Health = _health;
        RaftGridValues[_gridIndex] = rv;
    }

    [Server]
    public void AddRaftHealth(int _gridIndex, int _health)
    {
        // Adds a signed amount; DestroyFlimsyRaft passes -1.
        RaftValues rv = RaftGridValues[_gridIndex];
        rv.Health += _health;
        RaftGridValues[_gridIndex] = rv;
    }

    [Server]
    public void SetRaftProgress(int _gridIndex, float _progress)
    {
        RaftValues rv = RaftGridValues[_gridIndex];
        rv.Progress = _progress;
        RaftGridValues[_gridIndex] = rv;
    }

    [Server]
    public void AddRaftProgress(int _gridIndex, float _progress)
    {
        // Progress is not clamped here; callers compare it against 1.
        RaftValues rv = RaftGridValues[_gridIndex];
        rv.Progress += _progress;
        RaftGridValues[_gridIndex] = rv;
    }
    #endregion

    #region Highlighting
    private void SetRaftBorderColor()
    {
        // Keeps the border tint in step with the UI colour every frame while keeping the alpha
        // that the fade tweens control.
        Color col = MainManager.Instance.GetUIColor();
        raftBorderMat.color = new Color(col.r, col.g, col.b, raftBorderMat.color.a);
    }

    /// <summary>
    /// Shows the border when the position nears any edge. The limits use integer halves, so on a
    /// 5x5 grid they are 2 - 1.5 = 0.5 and -2 + 1.5 = -0.5, and any x or y beyond ±0.5 reveals it.
    /// DOKill stops a running fade before the opposite one starts, and the alpha is snapped to the
    /// start value so each fade runs its full range.
    /// </summary>
    public void RevealRaftBorder(Vector3 _position)
    {
        bool reveal = false;

        if (_position.x > width / 2 - 1.5f || _position.x < -(width / 2) + 1.5f || _position.y > height / 2 - 1.5f || _position.y < -(height / 2) + 1.5f)
            reveal = true;

        if (reveal && !raftBorderActive)
        {
            raftBorderMat.DOKill();

            raftBorderActive = true;
            raftBorderMat.color = new Color(raftBorderMat.color.r, raftBorderMat.color.g, raftBorderMat.color.b, 0f);
            raftBorderMat.DOFade(1f, raftBorderAppearTime).SetEase(raftBorderAppearEase);
        }
        else if (!reveal && raftBorderActive)
        {
            raftBorderMat.DOKill();

            raftBorderActive = false;
            raftBorderMat.color = new Color(raftBorderMat.color.r, raftBorderMat.color.g, raftBorderMat.color.b, 1f);
            raftBorderMat.DOFade(0f, raftBorderDisappearTime).SetEase(raftBorderDisappearEase);
        }
    }

    private void HighlightRaft()
    {
        // Applies every stored highlight again each frame; any entry other than -1 is used
        // directly as a cell index.
        for (int i = 0; i < highlightIndexes.Length; i++)
        {
            if (highlightIndexes[i] != -1)
                rafts[highlightIndexes[i]].SetHighlightRaft(true, i);
        }
    }

    /// <summary>
    /// Moves a local player's highlight. The old cell is unhighlighted if its index is in range,
    /// the new index is stored, and the next HighlightRaft lights it. Local indexes outside the
    /// array are ignored.
    /// </summary>
    public void SetHighlightedRaft(int _localIndex, int _index)
    {
        if (_localIndex >= 0 && _localIndex < highlightIndexes.Length)
        {
            if (highlightIndexes[_localIndex] >= 0 && highlightIndexes[_localIndex] < rafts.Length)
                rafts[highlightIndexes[_localIndex]].SetHighlightRaft(false, _localIndex);

            highlightIndexes[_localIndex] = _index;
        }
    }
    #endregion

    #region Actions
    /// <summary>
    /// Spawns the shock on all peers, then after 0.75 seconds sets the raft back to Idle, but only
    /// if the cell is still a computer raft in Action; a destroyed or rebuilt cell is left alone.
    /// </summary>
    private IEnumerator RobotoAngryShock(int _index)
    {
        if (isServer)
        {
            RpcSpawnRobotoRaftShock(_index);
            yield return CoolFunctions.GetWait(0.75f);
            if (GetRaftType(_index) == RaftType.Computer && GetRaftPhase(_index) == RaftPhase.Action)
                CmdSetRaftPhase(_index, RaftPhase.Idle);
        }
    }

    [ClientRpc]
    private void RpcSpawnRobotoRaftShock(int _gridIndex)
    {
        // Every peer spawns its own pooled shock at the raft and activates it with the raft
        // controller's player index.
        PlayerAttackController pac = PoolManager.Instance.GetRaftRobotoShock().Spawn(rafts[_gridIndex].GetTransform().position).GetComponent<PlayerAttackController>();
        PlayerAttackActivationValues values = new PlayerAttackActivationValues(isServer, false, true, rafts[_gridIndex].GetPlayerIndex(), _gridIndex);
        pac.Activate(values);
    }

    /// <summary>
    /// Sets up a pooled explosion with the powder keg's content weapon and scales it by the
    /// weapon's bullet X scale. The owner is read from the list's player index, so callers fire
    /// this before the cell is reset.
    /// </summary>
    [ClientRpc]
    private void RpcSpawnPowderKegExplosion(int _gridIndex)
    {
        // No Damage WeaponContent
        WeaponContentObject expWeapon = ContentManager.Instance.GetRaftOfType(RaftType.PowderKeg).RaftWeapon;

        // Spawning Object
        PlayerAttackController pac = PoolManager.Instance.GetPlayerExplosionPool().Spawn(rafts[_gridIndex].GetTransform().position).GetComponent<PlayerAttackController>();
        pac.SetWeaponContent(expWeapon);
        float bulSize = expWeapon.BulletScaleSize.x;
        pac.transform.localScale = Vector3.one * bulSize;

        // Activating Object
        PlayerAttackActivationValues values = new PlayerAttackActivationValues(isServer, false, true, GetRaftPlayerIndex(_gridIndex), _gridIndex);
        pac.Activate(values);
    }

    [ClientRpc]
    private void RpcPlayFrozenSound()
    {
        ContentManager.Instance.PlayAudioRaftFreeze();
    }

    /// <summary>
    /// Ends a buddy hi-five after 1 second if the cell is still a Buddy raft in Action.
    /// </summary>
    private IEnumerator BetaHiFive(int _index)
    {
        if (isServer)
        {
            yield return CoolFunctions.GetWait(1f);
            if (GetRaftType(_index) == RaftType.Buddy && GetRaftPhase(_index) == RaftPhase.Action)
                CmdSetRaftPhase(_index, RaftPhase.Idle);
        }
    }

    /// <summary>
    /// End-of-action timer for raft types whose duration is their content cooldown; it uses the
    /// same still-same-type-and-Action guard as BetaHiFive.
    /// </summary>
    private IEnumerator FinishAction(RaftType _raftType, int _index, float _time)
    {
        if (isServer)
        {
            yield return CoolFunctions.GetWait(_time);
            if (GetRaftType(_index) == _raftType && GetRaftPhase(_index) == RaftPhase.Action)
                CmdSetRaftPhase(_index, RaftPhase.Idle);
        }
    }
    #endregion

    #region Special
    /// <summary>
    /// Called each frame for a charging raft. On the server it adds deltaTime * 0.0025 until
    /// progress reaches 1; the next call then marks the raft Ready and sets progress to 0. No
    /// charging happens while IsSafeBiome is true.
    /// </summary>
    public void ChargeRaftSpecialProgress(int _gridIndex)
    {
        if (isServer)
        {
            // Charging At Night Time
            if (GameManager.Instance != null && GameManager.Instance.IsSafeBiome())
                return;

            if (GetRaftProgress(_gridIndex) < 1f)
                AddRaftProgress(_gridIndex, Time.deltaTime * ROBOTO_RAFT_CHARGE_RATE);
            else
            {
                SetRaftPhase(_gridIndex, RaftPhase.Ready);
                SetRaftProgress(_gridIndex, 0f);
            }
        }
    }

    /// <summary>
    /// Adds a lump amount and switches to Ready at once when the total reaches 1. Any overflow is
    /// lost: 0.8 + 0.5 gives Ready with progress 0.
    /// </summary>
    public void AddRaftSpecialProgress(int _gridIndex, float _amount)
    {
        if (isServer)
        {
            AddRaftProgress(_gridIndex, _amount);
            if (GetRaftProgress(_gridIndex) >= 1f)
            {
                SetRaftPhase(_gridIndex, RaftPhase.Ready);
                SetRaftProgress(_gridIndex, 0f);
            }
        }
    }

    /// <summary>
    /// Only the Action phase has side effects. Each type starts a coroutine that later sets it back
    /// to Idle: the computer raft after 0.75 seconds with a shock, the buddy after 1 second, and
    /// the others after their content cooldown.
    /// </summary>
    [Server]
    private void RaftPhaseActions(int _gridIndex)
    {
        if (GetRaftPhase(_gridIndex) == RaftPhase.Action)
        {
            if (GetRaftType(_gridIndex) == RaftType.Computer)
                StartCoroutine(RobotoAngryShock(_gridIndex));
            else if (GetRaftType(_gridIndex) == RaftType.Buddy)
                StartCoroutine(BetaHiFive(_gridIndex));
            else if (GetRaftType(_gridIndex) == RaftType.Bumper)
                StartCoroutine(FinishAction(RaftType.Bumper, _gridIndex, ContentManager.Instance.GetRaftOfType(RaftType.Bumper).Cooldown));
            else if (GetRaftType(_gridIndex) == RaftType.Portal)
                StartCoroutine(FinishAction(RaftType.Portal, _gridIndex, ContentManager.Instance.GetRaftOfType(RaftType.Portal).Cooldown));
            else if (GetRaftType(_gridIndex) == RaftType.Magnet)
                StartCoroutine(FinishAction(RaftType.Magnet, _gridIndex, ContentManager.Instance.GetRaftOfType(RaftType.Magnet).Cooldown));
            else if (GetRaftType(_gridIndex) == RaftType.Fishing)
                StartCoroutine(FinishAction(RaftType.Fishing, _gridIndex, ContentManager.Instance.GetRaftOfType(RaftType.Fishing).Cooldown));
        }
    }

    /// <summary>
    /// After 8 seconds an unchanged powder keg becomes PowderKegEmpty. The coroutine removes its
    /// own dictionary entry first, so nothing later tries to stop it.
    /// </summary>
    [Server]
    private IEnumerator DestroyPowderKegRaft(int _index)
    {
        if (isServer)
        {
            yield return CoolFunctions.GetWait(POWDER_KEG_DESTROY_TIME);

            // If Still Powder Keg Type
            if (GetRaftType(_index) == RaftType.PowderKeg)
            {
                raftCoroutines.Remove(_index);
                CmdSetRaftType(_index, RaftType.PowderKegEmpty);
            }
        }
    }

    /// <summary>
    /// Ghost rafts last 25 / 5 = 5 seconds and are then destroyed through CmdDestroyRaft. The entry
    /// is removed before that call so that DestroyRaft's RemoveRaftCoroutine does not stop this
    /// running coroutine.
    /// </summary>
    [Server]
    private IEnumerator DestroyGhostRaft(int _index)
    {
        if (isServer)
        {
            yield return CoolFunctions.GetWait(FLIMSY_RAFT_BASE_DESTROY_TIME / 5);

            // If Still Ghost Type
            if (GetRaftType(_index) == RaftType.Ghost)
            {
                raftCoroutines.Remove(_index);
                CmdDestroyRaft(_index, EnemyType.Other, rafts[_index].GetTransform().position, false);
            }
        }
    }

    /// <summary>
    /// Splits the lifetime into three equal waits: the first two each remove one health and the
    /// third destroys the raft. The lifetime is 25 seconds times EquationHyperbolicDown of the
    /// trinket count with 0.1; with a factor of 1, each wait is about 8.3 seconds. Any change of
    /// type ends the coroutine early.
    /// </summary>
    [Server]
    private IEnumerator DestroyFlimsyRaft(int _index, int _trinketCount)
    {   
        if (isServer)
        {
            float time = FLIMSY_RAFT_BASE_DESTROY_TIME * TrinketManager.EquationHyperbolicDown(_trinketCount, 0.1f);
            yield return CoolFunctions.GetWait(time/3);

            // If Still Flimsy Type
            if (GetRaftType(_index) == RaftType.Flimsy)
                AddRaftHealth(_index, -1);
            else
                yield break;

            yield return CoolFunctions.GetWait(time/3);

            // If Still Flimsy Type
            if (GetRaftType(_index) == RaftType.Flimsy)
                AddRaftHealth(_index, -1);
            else
                yield break;

            yield return CoolFunctions.GetWait(time/3);

            // If Still Flimsy Type
            if (GetRaftType(_index) == RaftType.Flimsy)
            {
                raftCoroutines.Remove(_index);
                CmdDestroyRaft(_index, EnemyType.Other, rafts[_index].GetTransform().position, false);
            }
        }
    }

    /// <summary>
    /// Frees one slot of the matching proc counter after the wait; SniperScope stands for the
    /// turret shot counter.
    /// </summary>
    [Server]
    private IEnumerator TrinketProcCooldown(TrinketType _trinket, float _time = TRINKET_PROC_COOLDOWN)
    {
        yield return CoolFunctions.GetWait(_time);
        switch (_trinket)
        {
            case TrinketType.SafetyNet:
                safetyNetsActive--;
                break;
            case TrinketType.RustyNails:
                rustyNailsActive--;
                break;
            case TrinketType.SniperScope:
                turretShotsActive--;
                break;
        }
    }

    /// <summary>
    /// Capped at 5 attempts per cooldown window. When the squad's safety net roll passes, it
    /// collects empty cells that slot _localIndex could build on, ignoring distance. It builds a
    /// Default raft on a random one only if more than one candidate exists. The build uses player
    /// -1 and cost -1, so stats go to index 0 and no verification is sent; then the effect and net
    /// sound play at the chosen cell.
    /// </summary>
    [Server]
    private void SafetyNetProc(int _localIndex)
    {
        if (safetyNetsActive < MAX_SAFETY_NETS)
        {
            safetyNetsActive++;
            StartCoroutine(TrinketProcCooldown(TrinketType.SafetyNet));

            int squadCount = TrinketManager.Instance.GetTrinketSquadCount(TrinketType.SafetyNet);
            int playerCount = MainManager.Instance.GetPlayerCount();
            if (Random.Range(0f, 1f) < TrinketManager.SquadEquationHyperbolicUp(playerCount, squadCount, 0.15f, false))
            {
                // Finding Rafts To Replace
                safetyNetRafts.Clear();
                for (int i = 0; i < rafts.Length; i++)
                {
                    if (GetRaftType(i) == RaftType.Null && rafts[i].CheckIfAbleToBuildOnBlank(_localIndex, true))
                        safetyNetRafts.Add(rafts[i]);
                }

                // Building
                if (safetyNetRafts.Count > 1)
                {
                    int targetIndex = safetyNetRafts[Random.Range(0, safetyNetRafts.Count)].GetGridIndex();
                    CmdBuildNewRaft(RaftType.Default, targetIndex, -1, -1f, trans.position.x, SpecialRaftBuildType.Net);
                    rafts[targetIndex].PlayBuildRaftEffect(RaftType.Default, trans.position.x, SpecialRaftBuildType.Net);
                    audioSafetyNet.PlaySpacialInstance(rafts[targetIndex].GetTransform());
                }
            }
        }
    }

    [Server]
    private void RustyNailProc(int _gridIndex)
    {
        // Capped at 7 bursts per cooldown window; the RPC spawns each burst on every peer.
        if (rustyNailsActive < MAX_RUSTY_NAILS)
        {
            rustyNailsActive++;
            StartCoroutine(TrinketProcCooldown(TrinketType.RustyNails));
            RpcRustyNailProc(_gridIndex);
        }
    }

    [ClientRpc]
    private void RpcRustyNailProc(int _gridIndex)
    {
        // Eight nails are spread 45 degrees apart, each with up to 10 degrees of random jitter, so
        // each peer rolls its own angles; the attack index is the grid index offset by 12.
        Transform raftTrans = rafts[_gridIndex].GetTransform();

        audioRustyNail.PlaySpacialInstance(raftTrans);
        for (int i = 0; i < 8; i++)
        {
            RustyNailController rustyNail = PoolManager.Instance.GetRustyNailPool().Spawn(raftTrans.position).GetComponent<RustyNailController>();
            rustyNail.Activate(isServer, i * 45 + Random.Range(-10f, 10f));
            rustyNail.SetAttackIndex(_gridIndex + 12);
        }
    }

    /// <summary>
    /// Counts empty cells among the target and its eight neighbours, using the same column-wrap
    /// tests as the buddy search. Three or more play the kit sound, send a build request and return
    /// 1; otherwise it returns 0. On a 5x5 grid the corner cell 0 tests only itself and cells 1, 5
    /// and 6.
    /// </summary>
    public int AttemptRaftKit(int _gridIndex, int _statIndex)
    {
        int surrounding = 0;
        if (rafts[_gridIndex].GetRaftType() == RaftType.Null)
            surrounding++;
        if (_gridIndex - 1 >= 0 && rafts[_gridIndex - 1].GetRaftType() == RaftType.Null && _gridIndex % height != 0)
            surrounding++;
        if (_gridIndex + 1 < rafts.Length && rafts[_gridIndex + 1].GetRaftType() == RaftType.Null && (_gridIndex + 1) % height != 0)
            surrounding++;
        if (_gridIndex - height >= 0 && rafts[_gridIndex - height].GetRaftType() == RaftType.Null)
            surrounding++;
        if (_gridIndex + height < rafts.Length && rafts[_gridIndex + height].GetRaftType() == RaftType.Null)
            surrounding++;
        if (_gridIndex + height - 1 < rafts.Length && rafts[_gridIndex + height - 1].GetRaftType() == RaftType.Null && (_gridIndex + height) % height != 0)
            surrounding++;
        if (_gridIndex + height + 1 < rafts.Length && rafts[_gridIndex + height + 1].GetRaftType() == RaftType.Null && (_gridIndex + height + 1) % height != 0)
            surrounding++;
        if (_gridIndex - height - 1 >= 0 && rafts[_gridIndex - height - 1].GetRaftType() == RaftType.Null && (_gridIndex - height) % height != 0)
            surrounding++;
        if (_gridIndex - height + 1 >= 0 && rafts[_gridIndex - height + 1].GetRaftType() == RaftType.Null && (_gridIndex - height + 1) % height != 0)
            surrounding++;

        // Place More Rafts!
        if (surrounding >= 3)
        {
            audioRaftKit.PlayOneShot();
            CmdBuildRaftKits(_gridIndex, _statIndex);
            return 1;
        }

        return 0;
    }

    [Command(requiresAuthority = false)]
    public void CmdBuildRaftKits(int _gridIndex, int _statIndex)
    {
        // Fills every empty cell among the target and its neighbours with a Kit raft credited to
        // _statIndex, checking emptiness again on the server.
        if (!IsValidGridIndex(_gridIndex))
            return;

        Debug.Log("Raft Kits Spawned Around Raft #" + _gridIndex);

        if (rafts[_gridIndex].GetRaftType() == RaftType.Null)
            BuildRaftKit(_gridIndex, _statIndex);
        if (_gridIndex - 1 >= 0 && rafts[_gridIndex - 1].GetRaftType() == RaftType.Null && _gridIndex % height != 0)
            BuildRaftKit(_gridIndex - 1, _statIndex);
        if (_gridIndex + 1 < rafts.Length && rafts[_gridIndex + 1].GetRaftType() == RaftType.Null && (_gridIndex + 1) % height != 0)
            BuildRaftKit(_gridIndex + 1, _statIndex);
        if (_gridIndex - height >= 0 && rafts[_gridIndex - height].GetRaftType() == RaftType.Null)
            BuildRaftKit(_gridIndex - height, _statIndex);
        if (_gridIndex + height < rafts.Length && rafts[_gridIndex + height].GetRaftType() == RaftType.Null)
            BuildRaftKit(_gridIndex + height, _statIndex);
        if (_gridIndex + height - 1 < rafts.Length && rafts[_gridIndex + height - 1].GetRaftType() == RaftType.Null && (_gridIndex + height) % height != 0)
            BuildRaftKit(_gridIndex + height - 1, _statIndex);
        if (_gridIndex + height + 1 < rafts.Length && rafts[_gridIndex + height + 1].GetRaftType() == RaftType.Null && (_gridIndex + height + 1) % height != 0)
            BuildRaftKit(_gridIndex + height + 1, _statIndex);
        if (_gridIndex - height - 1 >= 0 && rafts[_gridIndex - height - 1].GetRaftType() == RaftType.Null && (_gridIndex - height) % height != 0)
            BuildRaftKit(_gridIndex - height - 1, _statIndex);
        if (_gridIndex - height + 1 >= 0 && rafts[_gridIndex - height + 1].GetRaftType() == RaftType.Null && (_gridIndex - height + 1) % height != 0)
            BuildRaftKit(_gridIndex - height + 1, _statIndex);
    }

    [Server]
    private void BuildRaftKit(int _gridIndex, int _statIndex)
    {
        // Builds with content health, plays the effect on the server only and counts one raft
        // built; clients see the new cell through the list's dirty refresh.
        SetupRaft(_gridIndex, RaftType.Kit, _statIndex);
        rafts[_gridIndex].PlayBuildRaftEffect(RaftType.Kit, 0, SpecialRaftBuildType.Blank);
        GameStatsManager.Instance.AddRaftsBuilt(_statIndex);
    } 

    [Server]
    public void ServerBulletShoot(BulletPackage _bulletPackage, int _gridIndex, RaftType _raftType)
    {
        // Turret shots are limited to 18 per cooldown window; shots over the limit are dropped.
        if (GetTurretRaftsCanShoot())
        {
            turretShotsActive++;
            StartCoroutine(TrinketProcCooldown(TrinketType.SniperScope));
            RpcBulletShoot(_bulletPackage, _gridIndex, _raftType);
        }
    }

    [ClientRpc]
    public void RpcBulletShoot(BulletPackage _bulletPackage, int _gridIndex, RaftType _raftType)
    {
        // Runs on the server and on clients that do not own this object.
        if (isServer || !isOwned)
            CallBulletShoot(_bulletPackage, _gridIndex, _raftType);
    }

    protected void CallBulletShoot(BulletPackage _bulletPackage, int _gridIndex, RaftType _raftType)
    {
        // Spawns one pooled bullet per entry with the raft type's weapon. Each entry is marked
        // real only on the server, and local when the attacking player is owned on this peer. The
        // shot sound plays only while turretSounds is zero or below, and the increment keeps later
        // shots silent until TurretSoundLogic counts it back down.
        WeaponContentObject bulletType = ContentManager.Instance.GetRaftOfType(_raftType).RaftWeapon;

        if (bulletType != null)
        {
            for (int i = 0; i < _bulletPackage.BulletValues.Length; i++)
            {
                Vector2 pos = _bulletPackage.BulletValues[i].SpawnPos;
                EntityBase attackerEntity = MainManager.Instance.TryGetPlayer(_bulletPackage.BulletValues[i].PlayerIndex);
                _bulletPackage.BulletValues[i].Real = isServer;
                _bulletPackage.BulletValues[i].LocalPlayer = false;

                if (attackerEntity != null)
                    _bulletPackage.BulletValues[i].LocalPlayer = attackerEntity.GetIsOwned();

                GameObject bullet = PoolManager.Instance.GetPlayerBulletPool().Spawn(pos);
                BulletController bc = bullet.GetComponent<BulletController>();
                bc.SetBulletInfo(null, bulletType, _bulletPackage.BulletValues[i]);
                if (turretSounds <= 0)
                {
                    bulletType.AudioShoot.StopInstance();
                    bulletType.AudioShoot.PlaySpacialInstance(rafts[_gridIndex].GetTransform());
                    turretSounds++;
                }
            }
        }
    }

    private void TurretSoundLogic()
    {
        // Each frame the timer counts down; once it has run out and a sound is pending, one is
        // released and the timer restarts at 0.05 seconds. This spaces shot sounds roughly
        // TURRET_SOUND_TIME apart.
        if (turretSoundTime > 0)
            turretSoundTime -= Time.deltaTime;
        else
        {
            if (turretSounds > 0)
            {
                turretSoundTime = TURRET_SOUND_TIME;
                turretSounds--;
            }
        }
    }
    #endregion

    #region Updating
    private void Update()
    {
        // The server turns the dirty flag into one refresh 0.025 seconds later; the flag is
        // cleared at once so that each request fires only once. Everything below runs on every
        // peer each frame.
        if (isServer && manualRaftsDirty)
        {
            Invoke(nameof(CallRpcRaftsDirty), 0.025f);
            manualRaftsDirty = false;
        }

        // Highlighting Rafts
        HighlightRaft();

        // Setting Raft Border Color
        SetRaftBorderColor();

        // Reset Turret Shot Timer
        TurretSoundLogic();

        // Update Raft Logic
        RaftUpdateLogic();
    }

    private IEnumerator SlowUpdate()
    {
        // Every 5 seconds on the server during a game: it skips while IsSafeBiome is true,
        // otherwise tries a fishing catch and clears enemy hurt indexes when the wave has changed.
        // The loop never exits on its own and ends only when Unity stops the coroutine.
        while (true)
        {
            yield return CoolFunctions.GetWait(5f);

            if (isServer && GameManager.Instance != null)
            {
                // Checking Wave
                if (GameManager.Instance.IsSafeBiome())
                    continue;

                // Fishing Raft Check
                TryFishingRaftActivate();

                // Removing Raft Hurt Indexes
                CheckToResetRaftEnemyIndexesHurtBy();
            }
        }
    }

    [Server]
    private void CheckToResetRaftEnemyIndexesHurtBy()
    {
        // Runs once per new wave number after the game has started.
        if (GameManager.Instance.GetStartGame() && GameManager.Instance.WaveNumber != waveNumber)
        {
            waveNumber = GameManager.Instance.WaveNumber;
            for (int i = 0; i < rafts.Length; i++)
                rafts[i].ResetEnemyIndexesHurtBy();
        }
    }

    private void RaftUpdateLogic()
    {
        // Runs each frame on every peer. It refreshes the player cache (each slot is cleared
        // first, so a departed player leaves no stale range), recomputes emptyRaftGrid, then
        // updates the colour and status of every raft.
        isLocalSinglePlayer = MainManager.Instance.CheckIfLocalSinglePlayer();

        // Setting Reference Values
        Color uiColor = MainManager.Instance.GetUIColor();
        for (int i = 0; i < MainManager.MAX_PLAYER_COUNT; i++)
        {
            raftPlayerRefs[i].Clear();

            PlayerBase playerRef = MainManager.Instance.TryGetPlayer(i);
            raftPlayerRefs[i].PlayerRef = playerRef;
            if (playerRef != null)
            {
                raftPlayerRefs[i].BuildRange = playerRef.GetRaftBuildRange();
                raftPlayerRefs[i].DendrokinesisCount = playerRef.GetTrinketCount(TrinketType.Dendrokinesis);
            }
        }

        // Checking Empty Grid
        emptyRaftGrid = true;
        for (int i = 0; i < rafts.Length; i++)
        {
            if (GetRaftType(i) != RaftType.Null)
            {
                emptyRaftGrid = false;
                break;
            }
        }

        // All Raft Logic
        for (int i = 0; i < rafts.Length; i++)
        {
            rafts[i].SetOutOfRaftColor(uiColor);
            RaftStatusUpdate(i);
        }
    }

    private void RaftStatusUpdate(int _index)
    {
        // Combines the best colour state over every player owned on this peer who is in build mode
        // and can build on or upgrade the cell. Empty cells take the controller's BlankRaftLogic
        // result; filled cells get Highlight when the player has rafts, super build is available
        // and the cell is highlighted, and Default otherwise. Players are scanned from the highest
        // index down, so the lowest matching index ends up in playerIndexInArea.
        RaftBuildColorState finalState = RaftBuildColorState.NotSetup;
        int playerIndexInArea = -1;
        RaftController rc = rafts[_index];
        RaftType raftType = rc.GetRaftType();

        // Checks
        for (int i = MainManager.MAX_PLAYER_COUNT - 1; i >= 0; i--)
        {
            PlayerBase player = raftPlayerRefs[i].PlayerRef;
            // Only Run If Player Owned
            if (player != null && player.GetIsOwned())
            {
                bool canBuildOnBlank = CheckIfAbleToBuildOnBlank(player, _index, raftPlayerRefs[i].DendrokinesisCount, raftPlayerRefs[i].BuildRange);
                bool canUpgradeRaft = CheckIfAbleToUpgradeRaft(player, _index, raftPlayerRefs[i].BuildRange);

                if (player.GetCommandState() == CommandState.Build && (canBuildOnBlank || canUpgradeRaft))
                {
                    // Highlight Player Index In Area
                    if (player.GetIsOwned())
                        playerIndexInArea = i;

                    // Blank Raft Options
                    if (raftType == RaftType.Null)
                    {
                        RaftBuildColorState outcome = rc.BlankRaftLogic(player);
                        finalState = RaftController.GetBestRaftColorState(finalState, outcome);
                    }
                    else if (raftType != RaftType.Null)
                    {
                        if (player.GetRaftsAvailable() > 0 && rc.GetHighlightRaft() && player.GetSuperBuildAvailable())
                            finalState = RaftController.GetBestRaftColorState(finalState, RaftBuildColorState.Highlight);
                        else // Changing Place Indicator
                            finalState = RaftController.GetBestRaftColorState(finalState, RaftBuildColorState.Default);
                    }
                }
            }
        }
        
        // All Raft Logic
        rc.RaftColorLogic(finalState);
        rc.SetPlayerIndexArea(playerIndexInArea);
        rc.RaftUpdate();
    }

    public bool CheckIfAbleToBuildOnBlank(PlayerBase _playerRef, int _gridIndex, int _dendroKinesisCount, float _playerBuildRange, bool _ignoreDistance = false)
    {
        // A cell is buildable when the grid is empty and the cell is the centre or a corner
        // (outside the tutorial). It is also buildable when it is empty and either the player has
        // Dendrokinesis or one of its four orthogonal neighbours holds a raft; diagonals do not
        // count. It must then lie within build range, compared squared against SmartDistance,
        // unless _ignoreDistance is set.
        if (_playerRef != null)
        {
            RaftController raft = rafts[_gridIndex];
            bool canRaftBuildHere = false;

            // Raft Placeable Checks
            if (GetEmptyRaftGrid() && GetGridIndexCornerMiddle(_gridIndex) && !OptionsManager.Instance.GetTutorialActive())
                canRaftBuildHere = true;
            else if (raft.GetRaftType() == RaftType.Null)
            {
                if (_dendroKinesisCount > 0)
                    canRaftBuildHere = true;
                else if (_gridIndex - 1 >= 0 && rafts[_gridIndex - 1].GetRaftType() != RaftType.Null && _gridIndex % GetGridHeight() != 0)
                    canRaftBuildHere = true;
                else if (_gridIndex + 1 < rafts.Length && rafts[_gridIndex + 1].GetRaftType() != RaftType.Null && (_gridIndex + 1) % GetGridHeight() != 0)
                    canRaftBuildHere = true;
                else if (_gridIndex - GetGridHeight() >= 0 && rafts[_gridIndex - GetGridHeight()].GetRaftType() != RaftType.Null)
                    canRaftBuildHere = true;
                else if (_gridIndex + GetGridHeight() < rafts.Length && rafts[_gridIndex + GetGridHeight()].GetRaftType() != RaftType.Null)
                    canRaftBuildHere = true;
            }

            if (canRaftBuildHere)
            {
                // Distance Checks
                if (_ignoreDistance || ((Vector2)raft.GetTransform().position).SmartDistance((Vector2)_playerRef.GetTransform().position) < Mathf.Pow(_playerBuildRange, 2))
                    return true;
            }
        }

        return false;
    }

    public bool CheckIfAbleToUpgradeRaft(PlayerBase _playerRef, int _gridIndex, float _playerBuildRange)
    {
        // The type must be upgradable under RaftController's rule, which also takes whether the
        // player is in the Normal living state, and the cell must lie within squared build range.
        if (_playerRef != null && RaftController.GetIfRaftIsUpgradable(rafts[_gridIndex].GetRaftType(), _playerRef.GetLivingState() == LivingState.Normal))
        {
            if (((Vector2)rafts[_gridIndex].GetTransform().position).SmartDistance((Vector2)_playerRef.GetTransform().position) < Mathf.Pow(_playerBuildRange, 2))
                return true;
        }

        return false;
    }

    // Random Raft Chance For Fishing Raft
    [Server]
    private void TryFishingRaftActivate()
    {
        // Skipped while players are stalling. It picks one fishing raft at random and puts it in
        // Action, so its content cooldown later returns it to Idle. It then spawns a catch,
        // passing the number of fishing rafts, and plays the proc sound on every peer.
        if (!GameManager.Instance.GetPlayersStalling())
        {
            availableRafts.Clear();
            for (int i = 0; i < rafts.Length; i++)
            {
                if (GetRaftType(i) == RaftType.Fishing)
                    availableRafts.Add(rafts[i]);
            }

            int fishingRaftCount = availableRafts.Count;
            if (fishingRaftCount > 0)
            {
                int targetIndex = availableRafts[Random.Range(0, availableRafts.Count)].GetGridIndex();
                SetRaftPhase(targetIndex, RaftPhase.Action);
                PoolManager.Instance.FishingRaftSpawn(fishingRaftCount, rafts[targetIndex].GetTransform().position);
                RpcPlayRaftAudio(RaftType.Fishing, targetIndex);
            }
        }
    }
    #endregion

    #region RaftCoroutines
    private void RemoveRaftCoroutine(int _index)
    {
        // Stops and removes the cell's expiry coroutine if one is registered, and does nothing
        // otherwise.
        if (raftCoroutines.ContainsKey(_index))
        {
            raftCoroutines.TryGetValue(_index, out Coroutine cachedCor);
            StopCoroutine(cachedCor);
            raftCoroutines.Remove(_index);
        }
    }
    #endregion

    [ClientRpc]
    private void RpcPlayRaftAudio(RaftType _raftType, int _gridIndex)
    {
        // Plays the type's proc sound at the cell on every peer.
        ContentManager.Instance.GetRaftOfType(_raftType).GetAudioProc().PlaySpacialInstance(rafts[_gridIndex].GetTransform());
    }
}
