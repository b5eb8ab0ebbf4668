/*
 * Flies a toucan horizontally at a constant speed while carrying one coconut. On the server it
 * drops the coconut once the target is below it and within minDistanceDrop horizontally. Target
 * selection uses only horizontal distance. The drop is sent as a ClientRpc, so every instance
 * spawns the coconut from its pool with the same position and scale. After activation it turns
 * toward x = 0 and picks a random height.
 */
using UnityEngine;
using Mirror;

public class ToucanEnemyController : EnemyController
{
    [Header("Toucan")]
    [SerializeField] private ToucanAnimatorController toucanAni;
    [SerializeField][SyncVar] private bool hasCoconut = true;
    [SerializeField] private float minDistanceDrop = 0.5f;
    [SerializeField] private Vector2 toucanSpawnPosYRange = new Vector2(5.5f,8.5f);

    // Shadow
    [Header("Shadow")]
    [SerializeField] protected SpriteRenderer shadowSprite;
    [SerializeField] protected Transform shadowTrans;

    // Audio
    [Header("Audio")]
    [SerializeField] protected FMODAudio audioDropCoconut;

    protected override void Awake()
    {
        base.Awake();
    }

    public override void Activate()
    {
        base.Activate();
        shadowSprite.color = MainManager.Instance.GetShadowColor();
        hasCoconut = true;
        // Runs ToucanFacing 0.05 seconds later, so facing and height are set after Activate has
        // returned.
        Invoke("ToucanFacing",0.05f);
    }

    protected override void Update()
    {
        base.Update();

        if (gameObject.activeSelf)
        {
            ToucanAniLogic();
            CheckDropCococnut();
        }
    }
    protected override void MovementLogic()
    {
        // Check if server is active
        if (isServer)
        {
            // Check if not stunned
            if (!CheckIfStunned())
            {
                // Get speed
                float fullSpeed = GetFullSpeed(FullSpeedType.NoMod, speed);

                // Set Velocity to the direction * Speed + knockback
                rb.velocity = (Vector3.right * fullSpeed * (facingRight ? 1 : -1)) + GetKnockbackValueVector3();
            }
            else
            {
                // While stunned, only knockback moves the toucan.
                rb.velocity = GetKnockbackValue();
            }
        }
    }
    protected override void FindTargetPlayer()
    {
        // Defaults to player 0, which is used when there is one player or when no other player is
        // targetable and closer.
        int closestPlayerIndex = 0;
        float minDistance = Mathf.Infinity;

        if(GameManager.Instance.GetFullGamePlayersCount() > 1)
        {
            for (int i = 0; i < GameManager.Instance.GetFullGamePlayersCount(); i++)
            {
                GamePlayer TempPlayer = GameManager.Instance.GetGamePlayers()[i];

                if (TempPlayer != null && TempPlayer.GetTargetable())
                {
                    // Only the horizontal gap counts, because the coconut falls straight down from
                    // the toucan's x.
                    float distance = Mathf.Abs(trans.position.x - TempPlayer.GetTransform().position.x);

                    if (minDistance > distance)
                    {
                        minDistance = distance;
                        closestPlayerIndex = i;
                    }
                }
            }
        }

        SetEnemyTarget(GameManager.Instance.GetGamePlayers()[closestPlayerIndex].GetCenterTransform());
    }
    protected override void ShadowUpdate()
    {
        if (shadowSprite != null)
        {
            shadowSprite.sprite = sr.sprite;
            shadowSprite.flipX = sr.flipX;
            shadowSprite.sortingOrder = sortingGroup.sortingOrder - 1;
            shadowTrans.localEulerAngles = centerTransform.localEulerAngles;

            float calcX = Mathf.Sqrt(CoolFunctions.SmartDistance(centerTransform.position, Vector2.zero)) * 0.025f;

            if (!float.IsNaN(calcX))
            {
                // Unlike the other birds, there is no upward offset here.
                shadowTrans.localPosition = new Vector2(3 * calcX, -6.5f * calcX);
            }
        }
    }
    private void CheckDropCococnut()
    {
        // Example: with minDistanceDrop 0.5, a toucan at x 3.5 above a target at x 3.2 drops,
        // because 0.3 < 0.5.
        if (isServer && hasCoconut && enemyTarget != null && Mathf.Abs(trans.position.x - enemyTarget.position.x) < minDistanceDrop && enemyTarget.position.y < trans.position.y)
        {
            // Cleared before the RPC, so each activation drops at most one coconut.
            hasCoconut = false;

            // Calc
            float calcScale = 1f;
            if(TrinketManager.CheckToShrinkRay())
            {
                // When the shrink ray trinket applies, the coconut is scaled to SHRINK_RAY_SCALE.
                calcScale = TrinketManager.SHRINK_RAY_SCALE;
            }

            // Drop
            RpcDropCoconut(trans.position, calcScale);
        }
    }

    [ClientRpc]
    private void RpcDropCoconut(Vector2 _pos, float _scale)
    {
        CoconutEnemyController newCoconut = PoolManager.Instance.GetCoconutPool().Spawn(_pos).GetComponent<CoconutEnemyController>();
        newCoconut.Activate(isServer,270, _scale);
        // The coconut's stopping height is 0.25 below the target's y as seen on each instance.
        newCoconut.SetTargetPosY(enemyTarget.position.y + -0.25f);
        audioDropCoconut.PlaySpacialInstance(centerTransform, false);
    }

    protected void ToucanFacing()
    {
        // Face towards the center depending on side
        if (trans.position.x > 0)
        {
            facingRight = false;
        }
        else
        {
            facingRight = true;
        }

        // Change Y position
        trans.position = new Vector3(trans.position.x, Random.Range(toucanSpawnPosYRange.x, toucanSpawnPosYRange.y), 0);
    }

    protected void ToucanAniLogic()
    {
        toucanAni.SetAniState(hasCoconut);
    }
}
