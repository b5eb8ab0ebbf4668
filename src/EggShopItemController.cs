/*
 * Runs one egg slot on the passenger's table as a shop item that is never discounted. SetEgg looks
 * up the egg's content by type, sets the price from its SecondaryCost and shows a covered table
 * with the egg hidden. Online purchases go up to the owning passenger shopkeep tagged with this
 * slot's side. SetupNothing and ShowSoldOutSign switch to the plain table and reuse the egg
 * renderer, for nothing or for the sold sign. Start caches the egg transform, so SetEgg and
 * ShowSoldOutSign rely on Start having run first.
 */
using UnityEngine;
using UnityEngine.UI;

public class EggShopItemController : ShopItemController
{
    [Header("References")]
    [SerializeField] private EggPassengerShopkeepController eggPassengerRef = default;
    [SerializeField] private SpriteRenderer eggSprite = default;
    [SerializeField] private Sprite tableSprite = default;
    [SerializeField] private Sprite coveredTableSprite = default;
    /// <summary>
    /// Tells the ship controller which of the passenger's two slots was bought.
    /// </summary>
    [SerializeField] private bool leftOption = false;
    private EggAnimalContentObject eggContent = default;
    private Transform eggSpriteTrans;
    [Header("Positions")]
    [SerializeField] private Vector2 shopEggPosition = new Vector2(-0.5f, 1f);
    [SerializeField] private Vector2 shopSignPosition = new Vector2(0f, 1.7f);

    void Start()
    {
        eggSpriteTrans = eggSprite.transform;
    }
    protected override void Update()
    {
        base.Update();
    }
    public override void Activate()
    {
        sr.sprite = coveredTableSprite;
    }
    protected override bool GetCanBeDiscounted()
    {
        return false;
    }
    public Transform GetEggSpriteTransform()
    {
        return eggSpriteTrans;
    }
    public void SetEgg(EggAnimalType _eggType)
    {
        SetShopEventType(ShopEventType.EggShop);

        eggType = _eggType;

        // The egg type is first turned into a content index, then that index fetches the content
        // object.
        eggContent = ContentManager.Instance.GetEggAnimal(ContentManager.Instance.GetEggAnimalIndex(_eggType));

        // The egg sprite is assigned but stays hidden while the table is covered.
        eggSprite.enabled = false;
        eggSprite.sprite = eggContent.EggSprite;
        eggSpriteTrans.localPosition = shopEggPosition;

        sr.sprite = coveredTableSprite;

        moneyWorth = eggContent.SecondaryCost;

        SetAvailable(true);
    }
    public override void LocalBuyItem(int _localIndex)
    {
        base.LocalBuyItem(_localIndex);
    }
    public override void OnlineBuyItem(int _playerNumber)
    {
        // Goes through the passenger instead of buying directly, so the ship controller gets the
        // slot side.
        eggPassengerRef.CallBuyItem(eggType, leftOption, _playerNumber);
    }
    public override void SetupNothing(bool _spawnPoof = false)
    {
        if (_spawnPoof)
            PoolManager.Instance.SpawnDeathPoofEffect(questionMarkSprite.transform.position, 3);

        sr.sprite = tableSprite;
        eggSprite.sprite = null;
        // The renderer is enabled with no sprite, so it draws nothing until a sprite is set again.
        eggSprite.enabled = true;
        SetAvailable(false);
    }
    protected override void ShowSoldOutSign()
    {
        sr.sprite = tableSprite;
        eggSprite.sprite = sprSoldSign;
        // The sign sits at shopSignPosition until the next SetEgg moves the renderer back to
        // shopEggPosition.
        eggSpriteTrans.localPosition = shopSignPosition;
    }
}
