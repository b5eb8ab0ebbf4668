/*
 * A networked bottle drop that holds a trinket and picks its sprite from its rarity and ground
 * state. RpcSetTrinketContent, a Mirror ClientRpc called on the server and run on clients, looks
 * up the trinket content, fills the reveal bubble, copies the rarity and shows the water sprite.
 * SetGroundState swaps the sprite, collider and shine position, and Update sets the bobbing type
 * each frame once setup is true.
 */
using UnityEngine;
using Mirror;

public class BottleTrinketController : TrinketDropController
{
    [Header("Trinket")]
    [SerializeField] private TrinketContentObject trinketContent;

    [Header("References")]
    [SerializeField] protected TrinketRevealBubbleController revealBubble;
    [SerializeField] protected GeneralBobbingController bobbingPointer;

    [Header("Bottle Offsets")]
    [SerializeField] private Vector2 offsetRadiusWater = Vector2.zero;
    [SerializeField] private Vector2 offsetRadiusLand = Vector2.zero;

    [Header("Common")]
    [SerializeField] private Sprite sprBottleWaterCommon;
    [SerializeField] private Sprite sprBottleLandCommon;
    [SerializeField] private Sprite sprBottleAirCommon;

    [Header("Rare")]
    [SerializeField] private Sprite sprBottleWaterRare;
    [SerializeField] private Sprite sprBottleLandRare;
    [SerializeField] private Sprite sprBottleAirRare;

    [Header("Epic")]
    [SerializeField] private Sprite sprBottleWaterLegend;
    [SerializeField] private Sprite sprBottleLandLegend;
    [SerializeField] private Sprite sprBottleAirLegend;

    [Header("Cursed")]
    [SerializeField] private Sprite sprBottleWaterCursed;
    [SerializeField] private Sprite sprBottleLandCursed;
    [SerializeField] private Sprite sprBottleAirCursed;

    #region Unity Functions
    protected override void Awake()
    {
        base.Awake();
    }

    protected override void Update()
    {
        base.Update();
        // Bobbing is left untouched until setup is true.
        if (setup) ApperanceLogic();
    }
    #endregion

    #region Action Functions
    public override void Activate()
    {
        base.Activate();
        // Each activation picks a random horizontal flip.
        sr.flipX = CoolFunctions.RandomBoolean();
    }

    private void ApperanceLogic()
    {
        // Only land bottles bob; water and air both clear the bob type.
        if (groundState == GroundState.Land) bobbingPointer.SetBobType(BobType.Bob);
        else bobbingPointer.SetBobType(BobType.Clear);
    }
    #endregion

    #region Get Functions
    /// <summary>
    /// The available flag alone is not enough, because a bottle in the air is never reported as
    /// available.
    /// </summary>
    public override bool GetAvailable() { return available && groundState != GroundState.Air; }
    
    public TrinketContentObject GetTrinketContent() { return trinketContent; }
    
    /// <summary>
    /// Epic maps to the Legend sprites. Any rarity other than Rare, Epic or Cursed falls to Common,
    /// and any ground state other than Land or Water gets the air sprite.
    /// </summary>
    public Sprite GetBottleSprite(GroundState _groundState)
    {
        switch (rarity)
        {
            case RarityType.Rare:
                if (_groundState == GroundState.Land) return sprBottleLandRare;
                else if (_groundState == GroundState.Water) return sprBottleWaterRare;
                else return sprBottleAirRare;

            case RarityType.Epic:
                if (_groundState == GroundState.Land) return sprBottleLandLegend;
                else if (_groundState == GroundState.Water) return sprBottleWaterLegend;
                else return sprBottleAirLegend;

            case RarityType.Cursed:
                if (_groundState == GroundState.Land) return sprBottleLandCursed;
                else if (_groundState == GroundState.Water) return sprBottleWaterCursed;
                else return sprBottleAirCursed;

            default:
                if (_groundState == GroundState.Land) return sprBottleLandCommon;
                else if (_groundState == GroundState.Water) return sprBottleWaterCommon;
                else return sprBottleAirCommon;
        }
    }
    #endregion

    #region Set Functions
    protected override void SetGroundState(GroundState _groundState)
    {
        groundState = _groundState;
        // The sprite depends on rarity, so rarity must already be set.
        sr.sprite = GetBottleSprite(_groundState);

        // Every state but Land, Air included, uses the water values. For example, offsetRadiusLand
        // (0.2, 0.5) gives a collider offset of (0, 0.2) and a radius of 0.5.
        if (groundState == GroundState.Land)
        {
            cc.offset = new Vector2(0.0f, offsetRadiusLand.x);
            cc.radius = offsetRadiusLand.y;
            shineParticleTrans.localPosition = new Vector2(0.0f, offsetRadiusLand.x);
        }
        else
        {
            cc.offset = new Vector2(0.0f, offsetRadiusWater.x);
            cc.radius = offsetRadiusWater.y;
            shineParticleTrans.localPosition = new Vector2(0.0f, offsetRadiusWater.x);
        }
    }
    #endregion

    #region RPC Functions
    [ClientRpc]
    public void RpcSetTrinketContent(TrinketType _trinketType)
    {
        // The content comes from the ContentManager dictionary by trinket type and replaces the
        // serialized value.
        Singleton<ContentManager>.Instance.GetAllTrinketDictionary().TryGetValue(_trinketType, out trinketContent);

        revealBubble.SetIconSprite(trinketContent.Icon);
        revealBubble.SetBackingColor(trinketContent.TrinketRarity);

        // Rarity follows the looked-up content, so the sprite chosen next matches the new trinket.
        rarity = trinketContent.TrinketRarity;

        sr.sprite = GetBottleSprite(GroundState.Water);
    }
    #endregion
}
