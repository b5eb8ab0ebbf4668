/*
 * Runs a Mirror-networked boss. On the server it scales health by player count, keeps the body
 * inside a square and drives a shoot-then-idle loop, while every peer animates from the synced
 * fridgeState. CmdShoot starts ShootDebris on the server, which sends one RpcSpitShoot per rock so
 * each client spawns it from the pool. It then runs BackToIdle, which resets to RedIdle, waits two
 * seconds and calls ChooseAction, which may start the next volley. GetAniState maps the state to
 * hashes built in Awake, and AniUpdate applies one each frame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Mirror;

public class FridgeBossController : EnemyController
{
    [Header("Fridge Values")]
    [SyncVar][SerializeField] private FridgeState fridgeState;
    [SerializeField] private float maxDistance = 15f;

    [SerializeField] private int amountToShoot = 5;
    private float transitionTime = 0.45f;

    [Header("References")]
    [SerializeField] private Transform shootPoint;
    [SerializeField] private SpriteRenderer shadowSprite;

    int Ani_RedIdle, Ani_BlueIdle, Ani_RedDoorOpen, Ani_RedDoorClose, Ani_BlueDoorOpen,
        Ani_BlueDoorClose, Ani_Laugh, Ani_Die;


    protected override void Awake()
    {
        base.Awake();
        CreateAniStates();
    }
    public override void Activate()
    {
        base.Activate();
        if (isServer)
        {
            // Adds one extra full bar per real player beyond the first, reading healthMax before
            // it is overwritten. With health and healthMax at 100 and three players, health
            // becomes 100 + 2 * 100 = 300 and healthMax follows to 300.
            health = health + (GameManager.Instance.GetRealGamePlayersCount() - 1) * healthMax;
            healthMax = health;
        }
        shadowSprite.color = MainManager.Instance.GetShadowColor();
    }
    protected override void Update()
    {
        if (setup)
        {
            FlashLogic();
            SortingOrderUpdate();
            SpriteFlipUpdate();
            ExistTimeLogic();
            ThirdEyeLogic();
        }

        AniUpdate();
        if (isServer)
        {
            MovementUpdate();
        }
    }
    private void MovementUpdate()
    {
        // Clamps each axis on its own to [-maxDistance, maxDistance]. At 15, a position of (20,
        // -3) becomes (15, -3).
        trans.position = new Vector3(Mathf.Clamp(trans.position.x, -maxDistance, maxDistance),
            Mathf.Clamp(trans.position.y, -maxDistance, maxDistance), trans.position.z);
    }
    private IEnumerator BackToIdle(float _time)
    {
        yield return CoolFunctions.GetWait(_time);
        SetFridgeState(FridgeState.RedIdle);
        yield return CoolFunctions.GetWait(2f);
        if (isServer)
        {
            ChooseAction();
        }
    }
    [Server]
    private void ChooseAction()
    {
        // Rolls a float from 0 to 9, so a volley starts about four times in nine; otherwise this
        // returns without starting one.
        if(UnityEngine.Random.Range(0f, 9f) < 4f)
        {
            CmdShoot();
        }
    }
    #region Shoot
    /// <summary>
    /// With requiresAuthority off, Mirror accepts this call without the caller owning the boss.
    /// </summary>
    [Command(requiresAuthority = false)]
    private void CmdShoot()
    {
        StartCoroutine(ShootDebris());

    }
    [Server]
    private IEnumerator ShootDebris()
    {
        // Each rock waits 0.2 seconds before firing, so five rocks take about one second.
        // BackToIdle then adds transitionTime before idling.
        for (int i = 0; i < amountToShoot; i++)
        {
            yield return CoolFunctions.GetWait(.2f);
            float scale = 1f;
            if (TrinketManager.CheckToShrinkRay())
            {
                scale = TrinketManager.SHRINK_RAY_SCALE;
            }
            // The angle and the shrink scale are rolled on the server for each rock and sent to
            // all clients, so every peer spawns that rock with the same direction and size.
            RpcSpitShoot(shootPoint.position, UnityEngine.Random.Range(0f, 360f), scale);

        }
        StartCoroutine(BackToIdle(transitionTime));
    }
    [ClientRpc]
    private void RpcSpitShoot(Vector2 _pos, float _angle, float _scale)
    {
        EnemyBulletController bullet = PoolManager.Instance.GetDolphinRockPool().Spawn(_pos)
            .GetComponent<EnemyBulletController>();
        // isServer tells the bullet whether this is the server's copy.
        bullet.Activate(isServer, _angle, _scale);
        // Copies the boss's scale, times the shot scale, onto the rock after Activate, so a
        // flipped or resized boss yields matching bullets.
        bullet.GetTransform().localScale = trans.localScale * _scale;
    }
    #endregion
    #region State
    private void SetFridgeState(FridgeState _state)
    {
        // fridgeState is a SyncVar, so a change made here on the server reaches clients.
        fridgeState = _state;
    }
    #endregion

    #region Animation
    private void AniUpdate()
    {
        int _aniState = GetAniState();
        // A zero fade on layer 0 snaps straight to the state, and calling it every frame keeps the
        // animator matched to fridgeState.
        ani.CrossFade(_aniState, 0f, 0);
    }
    private void CreateAniStates()
    {
        // Layer-qualified names must match the animator's state paths. Awake builds these before
        // Update first reads them.
        Ani_RedIdle = Animator.StringToHash("Base.Red Idle");
        Ani_BlueIdle = Animator.StringToHash("Base.Blue Idle");
        Ani_RedDoorOpen = Animator.StringToHash("Base.Red Door Open");
        Ani_RedDoorClose = Animator.StringToHash("Base.Red Door Close");
        Ani_BlueDoorOpen = Animator.StringToHash("Base.Blue Door Open");
        Ani_BlueDoorClose = Animator.StringToHash("Base.Blue Door Close");

        Ani_Laugh = Animator.StringToHash("Base.Laugh");
        Ani_Die = Animator.StringToHash("Base.Die");
    }
    private int GetAniState()
    {
        if(fridgeState == FridgeState.RedDoorOpen)
        {
            return Ani_RedDoorOpen;
        }
        else if (fridgeState == FridgeState.RedDoorClose)
        {
            return Ani_RedDoorClose;
        }
        else if (fridgeState == FridgeState.BlueDoorOpen)
        {
            return Ani_BlueDoorOpen;
        }
        else if (fridgeState == FridgeState.BlueDoorClose)
        {
            return Ani_BlueDoorClose;
        }
        else if (fridgeState == FridgeState.Laugh)
        {
            return Ani_Laugh;
        }
        else if (fridgeState == FridgeState.Die)
        {
            return Ani_Die;
        }
        else if (fridgeState == FridgeState.BlueIdle)
        {
            return Ani_BlueIdle;
        }
        else
        {
            // RedIdle, and any state not listed above, falls back to the red idle animation.
            return Ani_RedIdle;
        }
    }
    #endregion
}
