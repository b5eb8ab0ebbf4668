/*
 * Controls an enemy that crosses the screen horizontally from the side it starts on and drifts
 * vertically toward its target. A mirrored illusion copy is kept at the point reflection of its
 * sprite. The server sets the velocity and a sine offset, and that offset is synced to clients. A
 * hit touching the illusion's hitbox removes the illusion without damaging the pirate; later hits
 * take the normal Hurt path.
 */
using Mirror;
using UnityEngine;

#region Main Class
/*
 * PIRATE MATEY ENEMY CONTROLLER
 * CREATED: 20/01/2022
 * UPDATED: 25/08/2022
*/
#endregion

#region Sub Classes
#endregion

public class PirateMateyEnemyController : EnemyController
{
    [Header("Pirate Matey Values")]
    [SerializeField] Vector2 illusionClampY = new Vector2(-1.5f, 1.5f);

    [Header("Pirate Matey References")]
    [SerializeField] private SpriteRenderer illusionVisual;
    [SerializeField] private Transform pirateParentFlipTrans;
    [SerializeField] private EnemyHurtHitBoxController illusionHitBox;

    [SerializeField] private FMODAudio audioPoof;

    Transform pirateVisualTrans;
    Transform illusionVisualTrans;

    float vSpeed;

    [SyncVar] float sinWave;

    protected override void Awake()
    {
        base.Awake();

        pirateVisualTrans = sr.transform;
        illusionVisualTrans = illusionVisual.transform;
    }

    public override void Activate()
    {
        base.Activate();

        illusionHitBox.SetBoxColliderEnabled(true);

        // Facing is decided 0.05 s later from the position at that moment: a pirate right of x = 0
        // faces left and moves left.
        Invoke("SetupPirateMateyFacing", 0.05f);

        if (isServer)
        {
            vSpeed = UnityEngine.Random.Range(0.5f, 1f);
        }
    }

    private void SetupPirateMateyFacing()
    {
        if (trans.position.x > 0f)
        {
            facingRight = false;

            pirateParentFlipTrans.localScale = new Vector3(-1, 1, 1);
            illusionVisualTrans.localScale = new Vector3(-1, 1, 1);
        }
        else
        {
            facingRight = true;

            pirateParentFlipTrans.localScale = Vector3.one;
            illusionVisualTrans.localScale = new Vector3(-1, 1, 1);
        }
    }

    protected override void Update()
    {
        base.Update();

        IllusionUpdate();
    }

    protected override void MovementLogic()
    {
        if (enemyTarget != null && !CheckIfStunned())
        {
            if (isServer)
            {
                sinWave = Mathf.Sin(Time.time / 1000 * 4) * 5;

                float _newHSpeed = GetFullSpeed(FullSpeedType.NoMod, speed);
                float _newVSpeed = 0;

                if (!facingRight)
                {
                    _newHSpeed = -_newHSpeed;
                }

                // The pirate drifts toward the target's height only while raftsDestroyed is zero
                // or less; otherwise it moves purely horizontally.
                if (raftsDestroyed <= 0)
                {
                    if (enemyTarget.position.y < trans.position.y)
                    {
                        _newVSpeed = -vSpeed;
                    }
                    else
                    {
                        _newVSpeed = vSpeed;
                    }
                }

                rb.velocity = new Vector2(_newHSpeed, _newVSpeed) + GetKnockbackValue(true);
            }

            //Sprite Wave
            pirateVisualTrans.localPosition = new Vector3(0f, sinWave, 0f);
        }
    }

    private void IllusionUpdate()
    {
        illusionVisual.sprite = sr.sprite;
        // Negating the world position reflects it through the origin: a pirate sprite at (3, 1)
        // puts the illusion at (-3, -1).
        illusionVisualTrans.position = -pirateVisualTrans.position;
    }

    //NO LONGER FLIPS!
    protected override void SpriteFlipUpdate()
    {

    }

    public override float Hurt(Collider2D _other)
    {
        if (illusionHitBox.GetBoxColliderEnabled() && illusionHitBox.GetIsTouching(_other))
        {
            DestroyIllusion();
            // Returning 0 here means an illusion hit never reaches base.Hurt.
            return 0;
        }

        return base.Hurt(_other);
    }

    private void DestroyIllusion()
    {
        //Poof
        PoolManager.Instance.SpawnBuildPoofEffect(RaftBuildPoofType.BlueGhost, illusionVisualTrans.position, 3f, true);
        illusionHitBox.SetBoxColliderEnabled(false);

        // Zero scale hides the illusion while IllusionUpdate keeps moving it.
        // SetupPirateMateyFacing restores its scale on the next activation.
        illusionVisualTrans.localScale = Vector3.zero;

        //Audio
        audioPoof.PlaySpacialInstance(illusionVisualTrans);
    }
}
