/*
 * Shows a pooled ping marker. Activate clears leftover tweens, chooses the icon and colours for
 * the ping type from OptionsManager, plays a sound, looks for a nearby object to follow, and
 * starts the show/hide sequence and the circle particle bursts. Once a follow target is found,
 * Update keeps the marker on it. ShowAndHide scales and fades the icon in, holds, fades it out,
 * later disables the offscreen indicator, and finally parks and unspawns the object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using JamesFrowen.Spawning;
using DG.Tweening;

public class PingPopupController : MonoBehaviour
{
    public PingPopupType PingType = PingPopupType.Help;
    public bool showWater = false;
    /// <summary>
    /// Set by FindTarget; while null the marker stays where it was placed.
    /// </summary>
    public Transform followTrans = null;
    
    [Header("Sprites")]
    [SerializeField]
    private Sprite sprHelp = null;
    [SerializeField]
    private Sprite sprBuild = null;
    [SerializeField]
    private Sprite sprEnemy = null;
    [SerializeField]
    private Sprite sprTarget = null;
    [SerializeField]
    private Sprite sprBottle = null;
    [SerializeField]
    private Sprite sprChest = null;
    [SerializeField]
    private Sprite sprHeart = null;
    [SerializeField]
    private Sprite sprEgg = null;
    [SerializeField]
    private Sprite sprMoney = null;

    [SerializeField]
    private float showTime = 0.5f;
    [SerializeField]
    private float hideTime = 0.5f;
    [SerializeField]
    private float stayTime = 0.5f;

    [Header("Icon Tweening")]
    [SerializeField]
    private Ease showEase;
    [SerializeField]
    private Ease hideEase;

    [Header("References")]
    [SerializeField]
    private OffscreenIndicatorController offscreenController = null;
    [SerializeField]
    private SpriteRenderer image = null;
    [SerializeField]
    private SpriteRenderer waterImage = null;
    [SerializeField]
    private SpriteRenderer lensFlare = null;
    [SerializeField]
    private ParticleMaterialEditController outerCircleParticle = null;
    [SerializeField]
    private ParticleMaterialEditController innerCircleParticle = null;

    [Header("FMOD Audio")]
    [SerializeField]
    private FMODAudio audioGeneric = null;
    [SerializeField]
    private FMODAudio audioEnemy = null;
    [SerializeField]
    private FMODAudio audioDefend = null;

    [Header("Layer Masks")]
    [SerializeField]
    protected LayerMask groundLayer;
    [SerializeField]
    protected LayerMask enemyHurtBoxLayer;
    [SerializeField]
    protected LayerMask pickUpLayer;
    [SerializeField]
    protected LayerMask chestLayer;
    [SerializeField]
    protected LayerMask playerLayer;

    //consts
    private float pingCheckDistance = 2f;
    private const float PING_CIRCLE_RATE = 0.25f;
    private const int PING_CIRCLE_AMOUNT = 3;

    //private
    private Color pingColor;
    private Color waterColor;

    private PrefabPoolBehaviour behav = null;
    private Transform trans = null;
    private Transform imageTrans = null;

    private void Awake()
    {
        behav = GetComponent<PrefabPoolBehaviour>();
        trans = transform;
        imageTrans = image.transform;

        // Half-width of the search square: a ping check distance of 3 gives 3.5, a square 7 units
        // wide.
        pingCheckDistance = PlayerBase.GetPingCheckDistance() + 0.5f;
    }

    private void Update()
    {
        if (followTrans != null)
            trans.position = followTrans.position;
    }

    public void Activate(PingPopupType _pingType, bool _water)
    {
        // Runs first so a reused pooled object does not keep the previous follow target or tweens,
        // and its icon grows from zero scale.
        ResetValues();
        PingType = _pingType;
        showWater = _water;

        pingColor = Singleton<OptionsManager>.Instance.GetPingColor(PingType);
        waterColor = Singleton<OptionsManager>.Instance.GetPingColor(PingPopupType.Water);

        //change picture
        if (PingType == PingPopupType.Help)
            image.sprite = sprHelp;
        else if (PingType == PingPopupType.Build)
            image.sprite = sprBuild;
        else if (PingType == PingPopupType.Enemy)
            image.sprite = sprEnemy;
        else if (PingType == PingPopupType.Target)
            image.sprite = sprTarget;
        else if (PingType == PingPopupType.Bottle)
            image.sprite = sprBottle;
        else if (PingType == PingPopupType.Chest)
            image.sprite = sprChest;
        else if (PingType == PingPopupType.Heart)
            image.sprite = sprHeart;
        else if (PingType == PingPopupType.Egg)
            image.sprite = sprEgg;
        else if (PingType == PingPopupType.Money)
            image.sprite = sprMoney;

        // Icon and water image start fully transparent for the fade-in, while the lens flare shows
        // at full alpha at once.
        image.color = new Color(pingColor.r, pingColor.g, pingColor.b, 0f);
        lensFlare.color = pingColor;

        waterImage.color = new Color(waterColor.r, waterColor.g, waterColor.b, 0f);

        // Only the inner circle takes the ping colour; the outer circle keeps its own.
        innerCircleParticle.SetParticleSystemColor(pingColor);

        PlayPingAudio(_pingType);

        // Searches around the current position, so the ping must already be placed when Activate
        // is called.
        FindTarget();

        StartCoroutine(ShowAndHide());
        StartCoroutine(CircleEmits());
        offscreenController.PingActivate(image.sprite, pingColor);
    }

    private void ResetValues()
    {
        followTrans = null;

        image.DOKill();
        waterImage.DOKill();
        imageTrans.DOKill();

        imageTrans.localScale = Vector3.zero;
    }

    /// <summary>
    /// With the default times, the icon scales in over 0.5 s while the 0.5 s stay runs alongside
    /// it, fades for 0.5 s, waits 3 s more, loses its indicator, and is unspawned after 2.5 s more,
    /// which is 6.5 s in all.
    /// </summary>
    IEnumerator ShowAndHide()
    {
        imageTrans.DOScale(1, showTime).SetEase(showEase);
        image.DOFade(1, showTime).SetEase(showEase);
        // The water image is faded only for pings activated with the water flag.
        if(showWater)
            waterImage.DOFade(1, showTime).SetEase(showEase);

        yield return CoolFunctions.GetWait(stayTime);

        image.DOFade(0, hideTime).SetEase(hideEase);
        lensFlare.DOFade(0, hideTime).SetEase(hideEase);
        if (showWater)
            waterImage.DOFade(0, hideTime).SetEase(hideEase);

        yield return CoolFunctions.GetWait(hideTime + 3f);

        offscreenController.SetAbleToShow(false);

        yield return CoolFunctions.GetWait(2.5f);

        PoolDestroySelf();
    }

    IEnumerator CircleEmits()
    {
        // Three paired bursts, at 0, 0.25 and 0.5 s after activation.
        for (int x = 0; x < PING_CIRCLE_AMOUNT; x++)
        {
            innerCircleParticle.EmitParticle(1);
            outerCircleParticle.EmitParticle(1);
            yield return CoolFunctions.GetWait(PING_CIRCLE_RATE);
        }
    }

    private void PoolDestroySelf()
    {
        // Moved to (200, 200) before unspawning so it sits out of view.
        trans.position = Vector2.one * 200f;
        behav.Unspawn();
    }

    //Determines if and which target
    private void FindTarget()
    {
        // Corners of a square of half-width pingCheckDistance centred on the ping, top-left then
        // bottom-right.
        Vector2 pos1 = new Vector2(trans.position.x - pingCheckDistance,
            trans.position.y + pingCheckDistance);
        Vector2 pos2 = new Vector2(trans.position.x + pingCheckDistance,
            trans.position.y - pingCheckDistance);

        //chest or bottle
        if (PingType == PingPopupType.Chest || PingType == PingPopupType.Bottle)
        {
            // Only one overlapping collider is used, so with several candidates the followed
            // object is whichever one the query returns.
            if (Physics2D.OverlapArea(pos1, pos2, chestLayer.value))
            {
                PickupDropController chest = Physics2D.
                    OverlapArea(pos1, pos2, chestLayer.value).GetComponent<PickupDropController>();

                if (chest != null)
                    followTrans = chest.GetTransform();
            }
        }
        //money
        else if (PingType == PingPopupType.Money)
        {
            if (Physics2D.OverlapArea(pos1, pos2, pickUpLayer.value))
            {
                if(Physics2D.OverlapArea(pos1, pos2, pickUpLayer.value).
                    TryGetComponent(out PickupMoneyController money))
                {
                    followTrans = money.GetTransform();
                }
            }
        }
        //heart
        else if (PingType == PingPopupType.Heart)
        {
            if (Physics2D.OverlapArea(pos1, pos2, pickUpLayer.value))
            {
                if (Physics2D.OverlapArea(pos1, pos2, pickUpLayer.value).
                    TryGetComponent(out PickupDropController pickup))
                {
                    // A pickup found on this layer is followed only if it is a heart drop.
                    if(pickup.GetPickupDropType() == PickupDropType.Heart)
                        followTrans = pickup.GetTransform();
                }
            }
        }
        //player or egg
        else if (PingType == PingPopupType.Help || PingType == PingPopupType.Egg)
        {
            if (Physics2D.OverlapArea(pos1, pos2, playerLayer.value))
            {
                // Searched from the parent so a collider on a child object still finds its entity;
                // Help and Egg pings share this player-layer search.
                EntityBase player = Physics2D.
                    OverlapArea(pos1, pos2, playerLayer.value).GetComponentInParent<EntityBase>();

                if (player != null)
                    followTrans = player.GetCenterTransform();
            }
        }
        //enemy
        else if (PingType == PingPopupType.Target)
        {
            if (Physics2D.OverlapArea(pos1, pos2, enemyHurtBoxLayer.value))
            {
                EnemyController enemy = Physics2D.
                    OverlapArea(pos1, pos2, enemyHurtBoxLayer.value).GetComponent<EnemyHurtHitBoxController>().GetEnemyController();

                if (enemy != null)
                    followTrans = enemy.GetCenterTransform();
            }
        }
    }

    //Determines sound based on what was pinged
    private void PlayPingAudio(PingPopupType _pingType)
    {
        // Help and Build pings share the defend sound, Target pings use the enemy sound, and every
        // other type uses the generic one.
        if(_pingType == PingPopupType.Help || _pingType == PingPopupType.Build)
            audioDefend.PlayOneShot();
        else if(_pingType == PingPopupType.Target)
            audioEnemy.PlayOneShot();
        else
            audioGeneric.PlayOneShot();
    }
}
