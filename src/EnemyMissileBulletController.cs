/*
 * Enemy missile that first flies straight, then after 0.75 seconds picks the nearest targetable
 * player, places a warning marker just below that player and homes in on that fixed point. While
 * homing, FixedUpdate steers the rigidbody directly instead of using the base velocity and ends
 * the shot once the missile crosses the target's height. Every removal spawns a small explosion at
 * the warning marker.
 */
using System.Collections;
using UnityEngine;

public class EnemyMissileBulletController : EnemyBulletController
{
    [Header("References")]
    [SerializeField] private LayerMask groundLayer;
    [SerializeField] private SpriteRenderer srWarning;
    [SerializeField] private SpriteRenderer srWarningOutline;

    /// <summary>
    /// Marker height, 0.25 below the target point; -1 means no target has been set yet.
    /// </summary>
    private float targetPosY = -1f;
    private const float TIME_UNTIL_PLAYER_AIM = 0.75f;
    private const float AIM_SPEED = 0.1f;

    private float aimAngle = 0;
    /// <summary>
    /// Target position captured once when homing starts; later target updates keep this point while
    /// the missile is already homing.
    /// </summary>
    private Vector3 enemyTargetPos = Vector3.zero;
    private bool movingToPlayer = false;
    private bool targetIsUp = false;

    private Transform warningTrans;
    private Transform enemyTarget;

    protected override void Awake()
    {
        base.Awake();
        warningTrans = srWarning.transform;
    }

    /// <summary>
    /// Clears the homing state left from a previous use before the target search coroutine starts
    /// again.
    /// </summary>
    public override void Activate(bool _real, float _angle, float _scale)
    {
        base.Activate(_real, _angle, _scale);

        speed = enemyContentObject.Speed;
        movingToPlayer = false;
        enemyTarget = null;
        targetPosY = -1;
        aimAngle = 0f;
        sr.color = Color.white;

        StartCoroutine(FindTarget());
    }

    protected override void FixedUpdate()
    {
        if (!movingToPlayer)
        {
            base.FixedUpdate();
        }
        else
        {
            aimAngle = CoolFunctions.GetAngleBetweenTwoPoints(centerTransform.position, enemyTargetPos);
            // Rotates the center to face the target, with a -90 degree offset applied to the aim
            // angle.
            centerTransform.localEulerAngles = new Vector3(0f, 0f, aimAngle - 90);

            // A fixed step of speed * 0.0166 per physics step, for example speed 6 moves about 0.1
            // units each step.
            float step = speed * 0.0166f; 
            Vector2 targetPos = Vector2.MoveTowards(trans.position, enemyTargetPos, step);
            rb.MovePosition(targetPos);

            warningTrans.position = new Vector2(enemyTargetPos.x, targetPosY);

            // The shot ends once the missile reaches or passes the target's height in the
            // direction it was heading, rather than when it reaches the exact point.
            if ((!targetIsUp && trans.position.y <= enemyTargetPos.y) || (targetIsUp && trans.position.y >= enemyTargetPos.y))
            {
                ShotFinished();
            }
        }
    }

    /// <summary>
    /// The index starts at 0, so with a single player, or when no player is targetable, the first
    /// player is chosen.
    /// </summary>
    protected IEnumerator FindTarget()
    {
        yield return CoolFunctions.GetWait(TIME_UNTIL_PLAYER_AIM);

        int index = 0;
        float distance = Mathf.Infinity;

        if (GameManager.Instance.GetFullGamePlayersCount() > 1)
        {
            for (int i = 0; i < GameManager.Instance.GetFullGamePlayersCount(); i++)
            {
                GamePlayer other = GameManager.Instance.GetGamePlayers()[i];
                if (other != null && other.GetTargetable() == true)
                {
                    float newDist = CoolFunctions.SmartDistance(trans.position, other.GetTransform().position);
                    if (distance > newDist)
                    {
                        distance = newDist;
                        index = i;
                    }
                }
            }
        }

        SetEnemyTarget(GameManager.Instance.GetGamePlayers()[index].GetCenterTransform());
    }

    public void SetEnemyTarget(Transform _trans)
    {
        enemyTarget = _trans;
        if (!movingToPlayer)
            enemyTargetPos = enemyTarget.position;

        targetPosY = enemyTargetPos.y - (0.25f);

        warningTrans.position = new Vector2(enemyTargetPos.x, targetPosY);
        // Fixes the direction of travel used by the finish check in FixedUpdate.
        targetIsUp = targetPosY > trans.position.y;

        srWarning.enabled = true;
        srWarningOutline.enabled = true;

        srWarning.color = MainManager.Instance.GetUIColor();
        srWarningOutline.color = OptionsManager.Instance.GetColorWhite();

        aimAngle = CoolFunctions.GetAngleBetweenTwoPoints(centerTransform.position, enemyTargetPos);
        aimAngle = CoolFunctions.ClampAngle360(aimAngle);
        movingToPlayer = true;
    }

    private void ShotFinished()
    {
        srWarning.enabled = false;
        srWarningOutline.enabled = false;
        PoolDestroySelf();
    }

    /// <summary>
    /// The explosion appears at the marker, which is the target point, and the same guard as the
    /// base keeps it from spawning twice.
    /// </summary>
    public override void PoolDestroySelf()
    {
        if (poolBehaviour != null && gameObject.activeSelf)
            PoolManager.Instance.SpawnMiniSodaExplosion(warningTrans.position);

        base.PoolDestroySelf();
    }
}
