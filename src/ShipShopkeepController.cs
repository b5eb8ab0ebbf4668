/*
 * Drives a table shopkeeper's animation from which table item players are near and from buy and
 * greet events. Table items report highlight changes through SetNewItemHighlighted. StateLogic
 * turns the highlighted index into an Idle or Talking state each frame, and ApperanceLogic plays
 * the Animator state for it. CallBuyAnimation and CallWaveAnimation hold Buy or Greet for one
 * second, then return to Idle. Purchases from table items pass through CallBuyItem to the merchant
 * ship controller, which SetMerchantShipController must set first.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;
using Mirror;
using DG.Tweening;

public class ShipShopkeepController : MonoBehaviour
{
    //-Check merchant Ship Controller for reference-//

    [Header("Values")]
    [SerializeField] private NPCContentObject npcContentObject;
    [SerializeField] private ShopkeeperType shopkeeperType;
    [SerializeField] private ShopkeepState state;
    [SerializeField] private int itemHighlighted = -1; //<-- Decides which sprite and dialogue to show
    /// <summary>
    /// Set whenever an accepted highlight change arrives; StateLogic uses it up to pick a new talk
    /// animation.
    /// </summary>
    [SerializeField] private bool changeTalkAni;
	//Animations
	private int Ani_Idle;
	private int Ani_Greet;
	private int Ani_Buy;
	private int[] Ani_Talk = new int[4];
    /// <summary>
    /// Index into Ani_Talk, always kept in 0 to 3.
    /// </summary>
    private int talkIndex;
    //References
    private Transform trans;
    private Animator ani;
    private SortingGroup sortingGroup;
    private MerchantShipController merchantShipController;


    private void Awake()
    {
        trans = transform;
        ani = GetComponent<Animator>();
        sortingGroup = GetComponent<SortingGroup>();
        CreateAniStates();
    }

    private void Update()
    {
        StateLogic();
        ApperanceLogic();

        CoolFunctions.SortingOrderUpdate(sortingGroup, trans.position.y);
    }

    public void Setup()
    {
    }

    private void StateLogic()
    {
        //Greeting
        if (state == ShopkeepState.Idle || state == ShopkeepState.Greet)
        {
            // Greet is cut short here too. WaveAnimation still sets Idle after its second, and the
            // next frame switches back to Talking if an item is still highlighted.
            if (itemHighlighted != -1)
            {
                SetState(ShopkeepState.Talking);
                // Returning skips the talk-animation pick for this frame; changeTalkAni stays set
                // and is handled on the next frame.
                return;
            }
        }

        //Idling
        if (state == ShopkeepState.Talking)
        {
            // Buy is in neither check, so highlight changes never interrupt the buy animation
            // before its coroutine returns to Idle.
            if (itemHighlighted == -1)
            {
                SetState(ShopkeepState.Idle);
            }
        }

        //Keep Track if player selected new item
        if (changeTalkAni)
        {
            changeTalkAni = false;

            int previousTalkIndex = talkIndex;
            // Rerolls until the index differs, so each accepted highlight change shows a different
            // talk animation. Random.Range with ints excludes 4, so the index stays in 0 to 3.
            while(previousTalkIndex == talkIndex)
            {
                talkIndex = Random.Range(0, 4);
            }
        }
    }

    private void SetState(ShopkeepState _state)
    {
        state = _state;
    }

    public void SetNewItemHighlighted(bool _highlighted, int _itemIndex)
    {
        //You can't touch the sign if its currently hidden (sold out) but can overwrite
        if ((_highlighted == false && _itemIndex == itemHighlighted) || _highlighted)
        {
            // A highlight always takes over, but an unhighlight only clears when it comes from the
            // item currently shown. Example: item 2 is highlighted and then item 5; when item 2 is
            // left, the call is ignored and itemHighlighted stays 5.
            itemHighlighted = _highlighted ? _itemIndex : -1;
            changeTalkAni = true;
        }
    }

    public void CallBuyItem(int _playerNumber, int _shopItemIndex, TrinketType _boughtTrinket)
    {
        merchantShipController.BoughtTableItem(_playerNumber, _shopItemIndex, shopkeeperType, _boughtTrinket);
    }

    public void CallBuyAnimation()
    {
        StartCoroutine(BuyAnimation());
    }

    private IEnumerator BuyAnimation()
    {
        SetState(ShopkeepState.Buy);

        yield return CoolFunctions.GetWait(1f);

        SetState(ShopkeepState.Idle);
    }

    public void CallWaveAnimation()
    {
        StartCoroutine(WaveAnimation());
    }

    private IEnumerator WaveAnimation()
    {
        SetState(ShopkeepState.Greet);

        yield return CoolFunctions.GetWait(1f);

        SetState(ShopkeepState.Idle);
    }

    #region Animation Logic

	private void ApperanceLogic()
    {
        if (ani != null)
        {
			int aniStateHash = GetAniState();
            // Applies the chosen state on layer 0 with a zero-length transition, every frame.
            ani.CrossFade(aniStateHash, 0, 0);
        }
    }

	private void CreateAniStates()
	{
        //Setting the hash' WITHOUT "Base layer." at the beginning -> won't work!
        //Hash-Code is equal to the one you put as defaultInt in getAniState in PlayerSkins Script
        Ani_Idle = Animator.StringToHash("Base.Idle");
        Ani_Greet = Animator.StringToHash("Base.Greet");
        Ani_Buy = Animator.StringToHash("Base.Buy");
        Ani_Talk[0] = Animator.StringToHash("Base.Talk 1");
        Ani_Talk[1] = Animator.StringToHash("Base.Talk 2");
        Ani_Talk[2] = Animator.StringToHash("Base.Talk 3");
        Ani_Talk[3] = Animator.StringToHash("Base.Talk 4");
	}

    private int GetAniState()
    {
        if (state == ShopkeepState.Greet)
        {
            return Ani_Greet;
        }
        else if (state == ShopkeepState.Buy)
        {
            return Ani_Buy;
        }
        else if (state == ShopkeepState.Talking)
        {
            // talkIndex comes from the reroll in StateLogic.
            return Ani_Talk[talkIndex];
		}
		else
        {
            return Ani_Idle;
        }
	}
    #endregion


	#region Getters & Setters
	public ShopkeeperType GetShopkeeperType()
    {
        return shopkeeperType;
    }

    public NPCContentObject GetNPCContentObject()
    {
        return npcContentObject;
    }

    public void SetMerchantShipController(MerchantShipController _ship)
    {
        merchantShipController = _ship;
    }
    #endregion
}
