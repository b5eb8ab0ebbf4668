/*
 * Runs a bird that sits beside two compass signs, reacts as players approach, and flies away once
 * a compass choice is made. Setup places it, links both signs and every real player's info popup
 * back to it, and returns it to Idle. Update polls one state field: timers move it from
 * CloseCompass to Talk or Idle and from PreFlightJump to Fly, Fly lifts it for five seconds, and
 * it then rests in Gone. Every frame the animator is forced to the current state's clip.
 */
using Torrolin.Works;
using UnityEngine;

public class CompassBirdController : InteractableBase
{
    public const int COMPASS_COST = 1;
    private const float FLIGHT_SPEED_START = 4f;
    private const float SIGN_POOF_OFFSET_Y = 1f;

    [Header("Values")]
    [SerializeField]
    private CompassBirdState state = CompassBirdState.Idle;

    [SerializeField]
    private CompassSignController compassSign1 = null;
    [SerializeField]
    private CompassSignController compassSign2 = null;

    private int Ani_Idle;
    private int Ani_Talk;
    private int Ani_Fly;

    private int Ani_CloseCompass;
    private int Ani_PreFlightJump;
    private int Ani_Gone;

    private Animator ani = null;
    private UnityEngine.Rendering.SortingGroup sortingGroup = null;

    private float compassCloseTime = 0f;
    private float flightTime = 0f;
    /// <summary>
    /// Setup overwrites this with FLIGHT_SPEED_START, so each flight starts at 4 units per second.
    /// </summary>
    private float flightSpeed = 6f;
    private float flightAccel = 8f;
    
    protected override void Awake()
    {
        base.Awake();
        ani = GetComponent<Animator>();
        sortingGroup = GetComponent<UnityEngine.Rendering.SortingGroup>();

        CreateAniStates();
    }
    protected override void Update()
    {
        base.Update();
        ApperanceLogic();

        // Draw order follows the world y position, so the bird layers by its height on screen.
        CoolFunctions.SortingOrderUpdate(sortingGroup, trans.position.y, 0);

        // CloseCompass lasts 0.75 s from the reset in PlayerInsideRangeAction; then the bird talks
        // if a player is still in range, otherwise it goes back to Idle.
        if (state == CompassBirdState.CloseCompass)
        {
            compassCloseTime += Time.deltaTime;
            if(compassCloseTime >= 0.75f)
            {
                if (playerInRange)
                {
                    SetCompassBirdState(CompassBirdState.Talk);
                }
                else
                {
                    SetCompassBirdState(CompassBirdState.Idle);
                }
            }
        }
        else
        {
            if (state == CompassBirdState.Talk)
            {
                // Leaving range ends Talk here, not in PlayerOutsideRangeAction, which only runs
                // the base handler.
                if (!playerInRange)
                {
                    SetCompassBirdState(CompassBirdState.Idle);
                }
            }

            if(state == CompassBirdState.PreFlightJump)
            {
                flightTime += Time.deltaTime;
                if(flightTime >= 0.75f)
                {
                    // One counter times both the jump and the flight, so it is cleared before Fly
                    // begins.
                    flightTime = 0f;
                    SetCompassBirdState(CompassBirdState.Fly);
                }
            }
            else if(state == CompassBirdState.Fly)
            {
                FlyLogic();
            }
        }
    }

    /// <summary>
    /// Accelerates straight up: starting at 4 and gaining 8 units per second each second, after 5 s
    /// the speed is about 44 and the bird has risen roughly 4·5 + ½·8·25 = 120 units; it then
    /// switches to Gone, where Update moves it no further.
    /// </summary>
    private void FlyLogic()
    {
        flightTime += Time.deltaTime;
        flightSpeed += flightAccel * Time.deltaTime;

        trans.position += flightSpeed * Vector3.up * Time.deltaTime;

        if (flightTime >= 5f)
        {
            flightTime = 0f;
            SetCompassBirdState(CompassBirdState.Gone);
        }
    }

    /// <summary>
    /// Must run before the bird is used: both signs are dereferenced without null checks, and the
    /// loop gives this bird to one info popup per real game player.
    /// </summary>
    public void Setup(Vector3 _pos)
    {
        compassCloseTime = 0f;
        flightTime = 0f;
        flightSpeed = FLIGHT_SPEED_START;

        trans.position = _pos;

        SetAvailable(true);

        playerInRange = false;

        SetCompassBirdState(CompassBirdState.Idle);

        compassSign1.gameObject.SetActive(true);
        compassSign2.gameObject.SetActive(true);

        compassSign1.SetupCompassSign(this);
        compassSign2.SetupCompassSign(this);

        for(int i = 0; i < GameManager.Instance.GetRealGamePlayersCount(); i++)
        {
            GameManager.Instance.GetGameCanvas().GetInfoPopup(i).SetCompassBirdController(this);
        }
    }

    public override void PlayerInsideRangeAction(PlayerBase _playerBase)
    {
        base.PlayerInsideRangeAction(_playerBase);

        // Only an idle bird reacts, so a player entering during Talk or CloseCompass changes
        // nothing.
        if (state == CompassBirdState.Idle)
        {
            SetCompassBirdState(CompassBirdState.CloseCompass);
            compassCloseTime = 0f;
        }
    }
    public override void PlayerOutsideRangeAction(PlayerBase _playerBase)
    {
        base.PlayerOutsideRangeAction(_playerBase);
    }

    private void ApperanceLogic()
    {
        int hashState = GetAniState();
        // A zero-length cross-fade on layer 0 snaps straight to the clip, and repeating it each
        // frame keeps the animator matched to state.
        ani.CrossFade(hashState, 0f, 0);
    }

    private void CreateAniStates()
    {
        Ani_Idle = Animator.StringToHash("Base.Idle");
        Ani_Talk = Animator.StringToHash("Base.Talk");
        Ani_Fly = Animator.StringToHash("Base.Fly");
        Ani_CloseCompass = Animator.StringToHash("Base.Compass Close");
        Ani_PreFlightJump = Animator.StringToHash("Base.Pre Flight Jump");
        Ani_Gone = Animator.StringToHash("Base.Gone");
    }

    private int GetAniState()
    {
        if (state == CompassBirdState.Talk)
            return Ani_Talk;
        else if (state == CompassBirdState.Fly)
            return Ani_Fly;
        else if (state == CompassBirdState.CloseCompass)
            return Ani_CloseCompass;
        else if (state == CompassBirdState.PreFlightJump)
            return Ani_PreFlightJump;
        else if (state == CompassBirdState.Gone)
            return Ani_Gone;

        return Ani_Idle;
    }
    public void SetCompassBirdState(CompassBirdState _state)
    {
        state = _state;
    }

    /// <summary>
    /// Spawns a poof one unit above each sign, hides both signs, starts the pre-flight jump and
    /// marks the bird unavailable until Setup makes it available again.
    /// </summary>
    public void CompassChoiceChosen()
    {
        Vector3 offset = new Vector3(0f, SIGN_POOF_OFFSET_Y, 0f);

        PoolManager.Instance.SpawnDeathPoofEffect(compassSign1.GetTransform().position + offset, 3f, false, 1f, ExtraDestroyEffectType.None);
        PoolManager.Instance.SpawnDeathPoofEffect(compassSign2.GetTransform().position + offset, 3f, false, 1f, ExtraDestroyEffectType.None);

        compassSign1.gameObject.SetActive(false);
        compassSign2.gameObject.SetActive(false);

        SetCompassBirdState(CompassBirdState.PreFlightJump);
        SetAvailable(false);
    }
}
