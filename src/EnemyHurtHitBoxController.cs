/*
 * Wraps an enemy's optional box and circle colliders: other code reads, resizes or toggles them
 * through the getters and setters, and asks whether either one touches a given collider. Each
 * frame, Update copies each collider's size and offset onto a matching sprite. That sprite shows
 * only when the debug manager's collider display is on and the rules in CheckToShowVisual allow
 * it. Awake caches both sprite transforms, so both sprite references must be assigned.
 */
using UnityEngine;

public class EnemyHurtHitBoxController : MonoBehaviour
{
    [Header("Visualization")]
    [SerializeField] private CollideBoxType collideBoxType = CollideBoxType.EnemyHitbox;
    [SerializeField] private BasicEnemyType basicEnemyType;
    [SerializeField] private SpriteRenderer boxVisual;
    [SerializeField] private SpriteRenderer circleVisual;

    [Header("Enemy")]
    [SerializeField] private EnemyController enemyController;
    [SerializeField] private EnemyBulletController enemyBulletController;

    [Header("References")]
    [SerializeField] private BoxCollider2D bc;
    [SerializeField] private CircleCollider2D cc;

    /// <summary>
    /// Cached in Awake so Update need not fetch the transforms each frame.
    /// </summary>
    private Transform boxVisualTrans;
    private Transform circleVisualTrans;

    private void Awake()
    {
        boxVisualTrans = boxVisual.transform;
        circleVisualTrans = circleVisual.transform;
    }

    private void Update()
    {
        ShowBox();
        ShowCircle();        
    }

    private void ShowBox()
    {
        if (CheckToShowVisual(bc))
        {
            // A 2 by 1 box gives local scale (2, 1, 0), since the Vector2 size converts to a
            // Vector3 with z set to 0.
            boxVisualTrans.localScale = bc.size;
            boxVisualTrans.localPosition = bc.offset;

            boxVisual.enabled = true;
        }
        else
        {
            boxVisual.enabled = false;
        }
    }

    private void ShowCircle()
    {
        if (CheckToShowVisual(cc))
        {
            // The radius, not the diameter, sets the scale, so a radius of 0.5 gives scale (0.5,
            // 0.5, 0.5).
            circleVisualTrans.localScale = Vector3.one * cc.radius;
            circleVisualTrans.localPosition = cc.offset;

            circleVisual.enabled = true;
        }
        else
        {
            circleVisual.enabled = false;
        }
    }

    /// <summary>
    /// Shows a visual only while debug collider display is on and the collider exists and is
    /// enabled. Enemy hitboxes show for bullets and dummies always, but for enemies and hazards only
    /// while they can damage rafts or players; pickup boxes always show.
    /// </summary>
    private bool CheckToShowVisual(Collider2D _collider)
    {
        // Singleton<DebugPlusManager>.Instance must exist, since it is queried before the collider
        // checks.
        if (Singleton<DebugPlusManager>.Instance.GetShowColliderVisuals() && _collider != null && _collider.enabled)
        {
            if (collideBoxType == CollideBoxType.EnemyHitbox)
            {
                // For enemies and hazards, enemyController is read here, so it must be assigned or
                // set through SetEnemyController first.
                if ((basicEnemyType == BasicEnemyType.Enemy || basicEnemyType == BasicEnemyType.Hazard) && (enemyController.GetCanDamageRafts() || enemyController.GetCanDamagePlayers()))
                {
                    return true;
                }
                else if(basicEnemyType == BasicEnemyType.Bullet || basicEnemyType == BasicEnemyType.Dummy)
                {
                    return true;
                }
            }

            else if (collideBoxType == CollideBoxType.PlayerPickUp)
            {
                return true;
            }
        }

        return false;
    }

    public EnemyController GetEnemyController()
    {
        return enemyController;
    }

    public EnemyBulletController GetEnemyBulletController()
    {
        return enemyBulletController;
    }

    public BoxCollider2D GetBoxCollider()
    {
        return bc;
    }

    public bool GetBoxColliderEnabled()
    {
        return bc != null && bc.enabled;
    }

    public bool GetIsTouching(Collider2D _other)
    {
        // The circle is tested before the box, and either one touching is enough; a missing
        // collider counts as not touching.
        if (cc != null && cc.IsTouching(_other))
        {
            return true;
        }

        if (bc != null && bc.IsTouching(_other))
        {
            return true;
        }
        
        return false;
    }

    public void SetBoxColliderEnabled(bool _on)
    {
        if (bc != null)
        {
            bc.enabled = _on;
        }
    }

    public void SetCircleColliderEnabled(bool _on)
    {
        if (cc != null)
        {
            cc.enabled = _on;
        }
    }

    public void SetEnemyController(EnemyController _enemy)
    {
        enemyController = _enemy;
    }

    /// <summary>
    /// Unlike the enable setters, the resize setters below use their collider directly, so it must
    /// be assigned.
    /// </summary>
    public void SetCircleRadius(float _radius)
    {
        cc.radius = _radius;
    }

    public void SetBoxSize(Vector2 _size)
    {
        bc.size = _size;
    }

    public void SetBoxOffset(Vector2 _offset)
    {
        bc.offset = _offset;
    }
}
