/*
 * Enemy definition asset with no methods of its own, holding only public fields. Inspector headers
 * group them into spawning, movement, destroy, drops, raft damage, status effects, sprites, audio
 * and bullet settings. It does not override GetName, so its name comes from the base term
 * content_{Index}_name.
 */
using UnityEngine;

[CreateAssetMenuAttribute(fileName = "New Enemy Content", menuName = "Content/Enemy Content")]
public class EnemyContentObject : ContentObject {
    [Header("Properties")]
    public EnemyType Type;
    public BasicEnemyType BasicEnemyType;
    public GroundState GroundType;
    public TargetType Target;
    public Color Color = Color.white;
    public bool Invincible;
    public bool KnockUp;
    public float RotatePower;

    [Header("Spawning")]
    public GameObject EnemyPrefab;
    public EnemyName TypeName;
    public float Health = 4;
    public float Damage = 1;
    public float RaftKillFill = 0.25f;

    [Header("Movement")]
    public float Speed = 4;
    public float Decel = 1;
    /// <summary>
    /// Range limits only the inspector slider; values assigned from script are not clamped.
    /// </summary>
    [Tooltip("1 = no resistance, 0 = full resistance")] [Range(0, 1)] public float KnockbackResistance = 1;

    public int SpawnChance = 1;
    public EnemySpawnType SpawnType;
    public int TokenCost = 1;
    public int PoolMax = 100;
    /// <summary>
    /// The defaults keep the warmup count (50) below the pool maximum (100).
    /// </summary>
    public int PoolWarmup = 50;

    [Header("Destroy")]
    public ExtraDestroyEffectType ExtraDestroyEffect;
    public bool ShowDeathEffect = true;
    /// <summary>
    /// This field, DestroyRaftLimit and BulletHitcircleRadius default to -1 rather than zero, so a
    /// zero entered in the inspector is a different value from the default.
    /// </summary>
    public float DestroyTime = -1;
    public bool DieOffscreen = false;
    public bool DestroyOnPlayerHit = false;
    public bool BossExtendedOutro;

    [Header("Drops")]
    public bool DropHeart = true;
    public bool DropMoneyOnHit;
    public bool DropMoneyOnDeath = true;
    /// <summary>
    /// The dollar and coin ranges are Vector2Int pairs, and both default to (0, 0).
    /// </summary>
    public Vector2Int DropDollarRange = new Vector2Int(0, 0);
    public bool DropCoinOnDeath = false;
    public Vector2Int DropCoinRange = new Vector2Int(0, 0);
    /// <summary>
    /// Range keeps the inspector value between 0 and 100, and it defaults to 0.
    /// </summary>
    [Range(0, 100)] public int DropCoinChance = 0;

    [Header("Raft Destroy")]
    public bool DestroyRafts;
    public bool FullDestroyMetalRaft;
    public int DestroyRaftLimit = -1;
    public float DestroyRaftSelfDamage = 0;
    public bool LastingRaftHitbox = false;

    [Header("Status Effects")]
    public StatusEffectState StatusEffect;
    public float StatusParticleScale = 1;

    [Header("Split")]
    public Sprite MainSprite;
    public Sprite BigSprite;
    public Sprite ActionSprite;
    public Sprite BigActionSprite;

    [Header("FMOD Audio")]
    public FMODAudio SpawnAudio;
    public FMODAudio DeadAudio;
    public FMODAudio HurtAudio;

    [Header("Bullet Apperance")]
    public Sprite BulletSprite;
    public Vector2 BulletSpriteOffset = Vector2.zero;
    public bool FadeIntro;
    public bool SpinIntro;
    public float BulletScale = 1;

    [Header("Bullet Impact")]
    public BulletImpactColor BulletImpactColorEffect;
    public float BulletHitcircleRadius = -1;
    public CollideShapeType BulletCollideShapeType;
    public Vector2 BulletHitboxSize = Vector2.zero;
    public Vector2 BulletHitboxOffset = Vector2.zero;

    [Header("Extra Bullet Sprite")]
    public Vector2 ExtraBulletSpriteSize = Vector2.zero;
    public Sprite ExtraBulletSprite;
    public bool RotateExtraSprite;

    [Header("Enemy Variants")]
    public EnemyContentObject MoneyEnemyVariant;
    public EnemyContentObject GoldEnemyVariant;
}
