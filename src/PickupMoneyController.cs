/*
 * Money drop that drifts with the wind once activated and reports its amount and drop type to
 * whatever collects it. Drop types other than dollars and coins swap between an air sprite and a
 * water sprite with foam as their ground state changes.
 */
using DG.Tweening;
using UnityEngine;
using System;
using Mirror;

public class PickupMoneyController : LocalPickupDropController
{
    #region Variables

    [Header("Money Values")]
    [SerializeField]
    private MoneyDropType moneyDropType = default;

    [SerializeField]
    private int moneyAmount = 1;

    [Header("Money Sprites")]
    [SerializeField]
    private Sprite[] spriteVariations = new Sprite[3];

    [SerializeField]
    private SpriteRenderer waterFoam = default;
    [SerializeField]
    private Sprite airSprite = default;
    [SerializeField]
    private Sprite waterSprite = default;

    #endregion

    public override void Activate()
    {
        base.Activate();

        // Dollars get a random look; Random.Range with ints excludes the upper bound, so three
        // variations give index 0, 1 or 2.
        if (moneyDropType == MoneyDropType.Dollar)
            sr.sprite = spriteVariations[UnityEngine.Random.Range(0, spriteVariations.Length)];

        // MoveWithWind in FixedUpdate only runs once this flag is set.
        setup = true;
    }

    protected override void FixedUpdate()
    {
        base.FixedUpdate();

        if (setup)
            MoveWithWind();
    }

    #region Interactions

    public int GetMoneyAmount()
    {
        return moneyAmount;
    }

    public MoneyDropType GetMoneyDropType()
    {
        return moneyDropType;
    }

    /*
     * This is getting checked for a LOT, could get pretty spammy
     */
    public override bool GetAvailable()
    {
        return available;
    }

    public override void Unspawn()
    {
        // The values are reset before PoolDestroySelf hands the object back.
        ResetValues();
        PoolDestroySelf(false);
    }

    protected override void SetGroundState(GroundState _groundState)
    {
        groundState = _groundState;

        // Dollars and coins keep one sprite on land and in water; only the other types switch
        // sprites and foam.
        if (moneyDropType != MoneyDropType.Dollar && moneyDropType != MoneyDropType.Coin)
        {
            if (groundState == GroundState.Water)
            {
                sr.sprite = waterSprite;
                waterFoam.enabled = true;
            }
            else
            {
                sr.sprite = airSprite;
                waterFoam.enabled = false;
            }
        }
    }

    #endregion
}
