using UnityEngine;

public class RaftCheckerController : MonoBehaviour
{
    [Header("Values")]
    [SerializeField] private bool active = true;
    [SerializeField] private bool detectAllRafts = true;

    [SerializeField] private float checkRadius = 1f;

    private const int LAND_COLLIDER_UPDATE_RESULT_COUNT = 25;

    private const float DETECTION_RADIUS = 0.25f;

    [SerializeField] private RaftType lockOnRaftState = RaftType.Null;

    // onGround is used to determine if a point is in air, in water, or on the ground
    private bool onGround = true;

    [Header("Raft Values")]
    [SerializeField] private RaftController currentRaft;

    private bool onNetRaft = true;

    [SerializeField] private RaftType currentRaftType;

    private Collider2D[] inUpdateLandColliderResults = new Collider2D[LAND_COLLIDER_UPDATE_RESULT_COUNT];


    [SerializeField] private LayerMask groundLayer;

    [Header("Raft Check Values")]
    [SerializeField] private RaftCheckerType raftCheckerType;
    [Header("Lock On States")]
    [SerializeField] private bool ignoreNullRaft;
    [SerializeField] private bool lockOnRaft;
    
    private RaftController ignoreRaft;

    Transform trans;

    private RaftController inUpdateRaft;

    private void Awake()
    {
        trans = transform;
    }

    // the update checks for any raft data within the player's position / radius
    private void Update()
    {
        // Both are cleared every frame. If neither check finds ground, the block below drops the
        // current raft.
        inUpdateRaft = null;

        onGround = false;

        if (raftCheckerType == RaftCheckerType.Point)
        {
            PointCheckLogic();
        }
        
        else if (raftCheckerType == RaftCheckerType.Circle)
        {
            CircleCheckLogic();
        }

        // if the point is in water, reset any current Raft values
        if (onGround == false)
        {
            // Plain ground without a RaftController sets onGround but keeps currentRaft as it was.
            // Only losing all ground clears it.
            if (currentRaft != null || currentRaftType != RaftType.Null)
            {
                ResetCurrentRaft();
            }
        }
    }

    private void PointCheckLogic()
    {
        // OverlapPoint returns a single collider, so only slot 0 is used. Where colliders overlap,
        // just one of them is examined.
        inUpdateLandColliderResults[0] = Physics2D.OverlapPoint(trans.position, groundLayer);

        if (inUpdateLandColliderResults[0] != null)
        {
            inUpdateRaft = inUpdateLandColliderResults[0].GetComponent<RaftController>();

            // A collider with no RaftController counts as plain ground. A raft whose type is Null
            // does not count as ground.
            if (inUpdateRaft == null || (inUpdateRaft != null && inUpdateRaft.GetRaftType() != RaftType.Null))
            {
                onGround = true;

                CheckToSetCurrentRaft(inUpdateRaft);
            }
        }
    }

    private void CircleCheckLogic()
    {
        // Only the slots filled by this query are walked, since later slots may still hold
        // colliders from an earlier query. ResetCurrentRaft replaces the array to
        // empty them. Without a lock, each match overwrites the last, so the highest slot wins.
        int _hitCount = Physics2D.OverlapCircleNonAlloc(trans.position, checkRadius, inUpdateLandColliderResults, groundLayer);

        for (int i = 0; i < _hitCount; i++)
        {
            if (inUpdateLandColliderResults[i] != null)
            {
                inUpdateRaft = inUpdateLandColliderResults[i].GetComponent<RaftController>();

                if (inUpdateRaft == null || (inUpdateRaft != null && inUpdateRaft.GetRaftType() != RaftType.Null))
                {
                    onGround = true;

                    CheckToSetCurrentRaft(inUpdateRaft);
                }
            }
        }
    }

    // used to check if the player is on an active net raft : the net raft state should remain off if the raft controller is not active
    private void FixedUpdate()
    {
        // An inactive checker clears onNetRaft; otherwise returning early keeps its last value, which starts true.
        if (!detectAllRafts || !active)
        {
            if (!active)
            {
                onNetRaft = false;
            }

            return;
        }

        bool _tempOnNetRaft = false;

        // we only need to check if we are on a net raft, which has true precedence
        Collider2D[] _rafts = Physics2D.OverlapCircleAll(trans.position, DETECTION_RADIUS, groundLayer);

        if (_rafts.Length > 0)
        {
            foreach (Collider2D _collider in _rafts)
            {
                if (_collider.CompareTag("Raft") && _collider.GetComponent<RaftController>() != null)
                {
                    RaftController _raftController = _collider.GetComponent<RaftController>();

                    if (_raftController != null && _raftController.GetRaftType() == RaftType.Net)
                    {
                        _tempOnNetRaft = true;
                    }
                }
            }
        }

        onNetRaft = _tempOnNetRaft;
    }

    #region Getters

    public RaftType GetCurrentRaftType()
    {
        return currentRaftType;
    }

    public bool GetOnGround()
    {
        return onGround;
    }

    public RaftController GetCurrentRaft()
    {
        return currentRaft;
    }

    public RaftController GetIgnoredRaft()
    {
        return ignoreRaft;
    }

    public bool GetLockedOnCheck(RaftType _raftState)
    {
        return _raftState == lockOnRaftState;
    }

    /// <summary>
    /// With the default lockOnRaftState of Null, this is true while no raft is held, since a reset
    /// sets the type to Null.
    /// </summary>
    public bool GetLockOnCheckCurrentRaft()
    {
        return GetLockedOnCheck(currentRaftType);
    }

    public bool GetOnNetRaft()
    {
        return onNetRaft;
    }

    #endregion

    #region Setters

    public void SetLockOnRaftStates(bool _on, bool _ignoreCurrentRaft, RaftType _state)
    {
        lockOnRaft = _on;
        lockOnRaftState = _state;

        if (_ignoreCurrentRaft)
        {
            // ignoreRaft must be captured before ResetCurrentRaft clears currentRaft. In the other
            // order it would store null.
            ignoreRaft = currentRaft;

            ResetCurrentRaft();
        }
    }

    // used to check if any raft was found: will handle currentRaflState accordingly
    private void SetCurrentRaft(RaftController _raft)
    {
        currentRaft = _raft;

        if (_raft != null)
        {
            currentRaftType = currentRaft.GetRaftType();
        }
        
        else
        {
            currentRaftType= RaftType.Null;
        }
    }

    // setter to toggle on or off
    public void SetActive(bool _on)
    {
        active = _on;
    }

    #endregion

    #region Reset

    // used to reset state to no current raft / current raft state
    public void ResetCurrentRaft()
    {
        // Lock settings and ignoreRaft are left untouched.
        currentRaft = null;
        currentRaftType = RaftType.Null;

        inUpdateLandColliderResults = new Collider2D[LAND_COLLIDER_UPDATE_RESULT_COUNT];
    }

    #endregion

    #region Mathematics

    // straight forward check, it basically does an OverlapPoint with a minor optimization
    public static bool CheckForRaftLand(LayerMask _groundLayer, Vector3 _pos)
    {
        // Unlike CheckForRaftOrLand, plain ground without a RaftController returns false here.
        Collider2D _basicRaftLandCollider = Physics2D.OverlapPoint(_pos, _groundLayer);

        if (_basicRaftLandCollider != null)
        {
            RaftController _basicRaftController = _basicRaftLandCollider.GetComponent<RaftController>();

            if (_basicRaftController != null && _basicRaftController.GetRaftType() != RaftType.Null)
            {
                return true;
            }
        }

        return false;
    }

    // search within range and * returns first found *
    public static RaftController CheckForRaftType(RaftType _raftType, LayerMask _groundLayer, float _radius, Vector3 _pos)
    {
        // Only the first 40 hits are seen. "First found" follows the buffer order from Physics2D,
        // not distance.
        Collider2D[] _raftLandColliders = new Collider2D[40];

        // we will check for any collider, and then differentiate raft lands
        if (Physics2D.OverlapCircleNonAlloc(_pos, _radius, _raftLandColliders, _groundLayer) > 0)
        {
            for (int i = 0; i < _raftLandColliders.Length; i++)
            {
                if (_raftLandColliders[i] != null && _raftLandColliders[i].GetComponent<RaftController>() != null && _raftLandColliders[i].GetComponent<RaftController>().GetRaftType() == _raftType)
                {
                    return _raftLandColliders[i].GetComponent<RaftController>();
                }
            }
        }

        return null;
    }

    // search within an angled box * returns first found *
    public static RaftController CheckForRaftType(RaftType _raftType, LayerMask _groundLayer, Vector2 _startPoint, Vector2 _size, float _angle)
    {
        // OverlapBoxNonAlloc takes the box centre. The centre is derived from _startPoint, half
        // the width (2 for a _size.x of 4) and _angle.
        Vector2 _localStartPos = CoolFunctions.CalculatePoint(_startPoint, _size.x * 0.5f, _angle);
        Collider2D[] _raftLandColliders = new Collider2D[40];

        // we will check for any collider, and then differentiate raft lands
        if (Physics2D.OverlapBoxNonAlloc(_localStartPos, _size, _angle, _raftLandColliders, _groundLayer) > 0)
        {
            for (int i = 0; i < _raftLandColliders.Length; i++)
            {
                if (_raftLandColliders[i] != null && _raftLandColliders[i].GetComponent<RaftController>() != null && _raftLandColliders[i].GetComponent<RaftController>().GetRaftType() == _raftType)
                {
                    return _raftLandColliders[i].GetComponent<RaftController>();
                }
            }
        }

        return null;
    }

    // a bit more advanced check, this not only check if there is a raft land, but if there isnt  one, a normal ground, or if the raft land is 'null', mid-transition
    public static bool CheckForRaftOrLand(LayerMask _groundLayer, Vector3 _pos)
    {
        Collider2D _basicRaftLandCollider = Physics2D.OverlapPoint(_pos, _groundLayer);

        if (_basicRaftLandCollider != null)
        {
            RaftController _basicRaftController = _basicRaftLandCollider.GetComponent<RaftController>();

            // Ground with no RaftController passes. A raft of type Null, mid-transition, fails.
            if (_basicRaftController == null || (_basicRaftController != null && _basicRaftController.GetRaftType() != RaftType.Null))
            {
                return true;
            }
        }

        return false;
    }

    public static bool CheckForRaftArea(LayerMask _groundLayer, Vector3 _pos1, Vector3 _pos2)
    {
        // _pos1 and _pos2 are opposite corners of an axis-aligned rectangle. Only one overlapping
        // collider is examined.
        Collider2D _raftArea = Physics2D.OverlapArea(_pos1, _pos2, _groundLayer);

        if (_raftArea != null)
        {
            RaftController _controller = _raftArea.GetComponent<RaftController>();

            if (_controller != null && _controller.GetRaftType() != RaftType.Null)
            {
                return true;
            }
        }

        return false;
    }

    public static bool CheckForRaftLandCircle(LayerMask _groundLayer, float _radius, Vector3 _pos)
    {
        // Only one overlapping collider is examined. If that one is plain ground while a raft also
        // overlaps, this returns false.
        Collider2D _basicRaftLandCollider = Physics2D.OverlapCircle(_pos, _radius, _groundLayer);

        if (_basicRaftLandCollider != null)
        {
            RaftController _basicRaftController = _basicRaftLandCollider.GetComponent<RaftController>();

            if (_basicRaftController != null && _basicRaftController.GetRaftType() != RaftType.Null)
            {
                return true;
            }
        }

        return false;
    }

    #endregion

    #region Locks

    // como este metodo es usado por el 'update', pues se optimiza (ignora de que tipo son) en caso de lockOnRaft siendo falso, NULL y ninguno son tomados en cuenta para lado del jugador.
    private void CheckToSetCurrentRaft(RaftController _raft)
    {
        if (_raft != null) // null check
        {
            if (lockOnRaft == false && ignoreNullRaft == false)
            {
                SetCurrentRaft(_raft);
            }
            
            // automatically ignores NULL
            else if ((lockOnRaft == false && ignoreNullRaft == true && _raft.GetRaftType() != RaftType.Null))
            {
                SetCurrentRaft(_raft);
            }
            
            // true / false (on / not) // typed last raft
            else if ((lockOnRaft == true && currentRaft == null && GetLockedOnCheck(_raft.GetRaftType())))
            {
                SetCurrentRaft(_raft);
            }
        }
    }

    #endregion
}
