using DG.Tweening;
using I2.Loc;
using UnityEngine;


/// <summary>
/// All tuning for one weapon, covering projectile look, damage flags, movement and audio. It is
/// also used for explosion content.
/// </summary>
[CreateAssetMenuAttribute(fileName = "New Weapon Content", menuName = "Content/Weapon Content")]
public class WeaponContentObject : ContentObject
{
    private const string TERM_WEAPON = "menu_info_weapon";
    /// <summary>
    /// Not referenced by any code in this class.
    /// </summary>
    private const float DAMAGE_MULTIPLIER = 0.75f;

    [Header("Main Values")]
    public WeaponType Weapon;

    //* Flavor Order
    public int WeaponOrder;

    public bool MoveWindInWater;
    public bool ChargeShot;

    [Header("Sprites")]
    public WeaponSpriteContentObject WeaponSpriteContent;

    public Sprite WeaponSprite;

    public Sprite ShopWeaponSprite;
    public Sprite WeaponUISprite;

    public Sprite SmallSpriteBlack;
    public Sprite SmallSpriteWhite;

    [Header("Bullet Apperance")]
    public BulletSpriteContentObject BulletSpriteContent;

    public Sprite BulletSprite;
    public TweenInOut BulletTweenInOut;
    public bool BulletShadow;

    public float Knockback;  //* Add to Pushables and Self
    public bool SideKnockback;

    [Range(0, 1)]
    public float CriticalChance;

    public float WeaponShootDistance;
    public float WeaponShootRandomRotation;
    public float WeaponShootLerpSpeed;

    public float PlayerShootKnockback;

    public float BulletOffshoot;
    public float BulletOffspeed;

    public float MaxLobHeight;

    [Header("Objects")]
    public WeaponContentObject ExplosionContent;
    public GameObject MuzzleFlashInFront;
    public GameObject MuzzleFlashInBack;
    public GameObject BehindFlash;
    public GameObject BulletCasing;

    [Header("Damage Effects")]
    public StatusEffectState StatusEffect;

    public bool DestroyOnHit;   //* Bullet isnt destroyed unless it hits something
    public bool FallOffDamage;  //* Damage per hit
    public bool PierceDamage;   //* Deals damage once to target
    public bool Explode;        //* This weapon will explode on hit

    public bool ReflectBullets; //* Can be used to reflect enemy bullets
    public bool LastingHitbox;  //* Gives the projectile a short amount of max lifetime hmm maybe too much

    [Header("Overheat")]
    public bool Overheat;
    public float OverheatRate;

    public bool HurtPlayers;
    public bool HurtRafts;

    [Header("FMOD Audio")]
    public FMODAudio AudioShoot;
    public FMODAudio AudioSwap;
    public FMODAudio AudioActivate;

    public string WeaponName = "";
    public string BulletAniType = "";

    public Vector2 BulletHitboxSize = new Vector2(1, 1);
    public Vector2 BulletHitboxOffset = new Vector2(1, 1);

    public Vector2 BulletScaleSize = new Vector2(1, 1);

    public bool DecayAni = true;

    [Header("Shoot")]
    public int BulletAmount = 1;
    public float BulletDamage = 2;        //* Normal Damage output
    public float ShootCooldown = .25f;    //* Timer between shoots
    public float DestroyTime = 3;         //* How long till bullet is destroyed in seconds
    public float ShakeAmount = 2;         //* Screen Shake per shot
    [Range(0f, 2f)]
    public float TrinketProcCoefficient = 1; //* Value for passive weapon effect

    [Header("Weapon Points")]
    public Vector2 WeaponOffset = Vector2.zero;

    public Vector2 ShootPointOffset = Vector2.zero;

    public Vector2 WeaponFrontPointOffset = Vector2.zero;
    public Vector2 WeaponBackPointOffset = Vector2.zero;

    [Header("Weapon Apperance")]
    [Range(0, 1)]
    public float AimShootSlower = -1;    //* Weapon Will slow down player during charging/shooting action - amount

    public bool WeaponShootAni = true;  //* Weapon does an animation

    public float WeaponAniTime = .5f;  //* Decaying how fast weapon goes back to front

    [Header("Movement")]
    public float BulletSpeed = 20;            //* Normal speed, Affected by charge mechanic
    public float BulletDecel = 1;             //* Deccel per update, Multiply * 10

    //* Scales like speed
    public float LimitMaxDistance = -1;       //* Distance check of how far a shot weapon should go

    /// <summary>
    /// -1 means no override has been set.
    /// </summary>
    public float EnemyIFrames = -1;   //* How long until player is attacked by a weapon agian, [^ Hurt Enemy]

    [Header("Enemy Attack?")]
    public EnemyName EnemyAttackName = EnemyName.ummsomethingidk;

    public bool HurtEnemies = true;

    [Header("Info Values")]
    [Range(0, 1)]
    public float InfoRate = .5f;
    [Range(0, 1)]
    public float InfoRange = .5f;

    /// <summary>
    /// Unlike the other content types, this override has no default argument, so calls made through
    /// a WeaponContentObject reference must pass an icon type. WhiteOutline and BlackOutline return
    /// the small sprites, and every other value returns the UI sprite.
    /// </summary>
    public override Sprite GetIcon(ContentIconType _contentIconType)
    {
        switch (_contentIconType)
        {
            case ContentIconType.WhiteOutline:
                return SmallSpriteWhite;
            case ContentIconType.BlackOutline:
                return SmallSpriteBlack;
            default:
                return WeaponUISprite;
        }
    }

    public override Sprite GetPortrait()
    {
        return WeaponUISprite;
    }

    /// <summary>
    /// The name comes from a localization term keyed by Index. The internal WeaponName is a
    /// separate value, returned by GetGameWeaponName.
    /// </summary>
    public override string GetName()
    {
        return LocalizationManager.GetTranslation("content_" + Index + "_name");
    }

    public override ContentCategoryType GetContentType()
    {
        return ContentCategoryType.Weapons;
    }
    public override string GetContentTypeName()
    {
        return LocalizationManager.GetTermTranslation(TERM_WEAPON);
    }

    public string GetGameWeaponName()
    {
        return WeaponName;
    }
    public string GetWeaponInfo()
    {
        return LocalizationManager.GetTranslation("content_" + Index + "_info");
    }
}
