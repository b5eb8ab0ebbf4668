/*
 * Runs a floating chest that holds up to four trinkets which players on the raft pick from. The
 * server fills the chest through ServerSetTrinketContent, which sets the synced counters and then
 * calls RpcSetTrinketContent so every client builds its trinket list, picks the rarity animator
 * and lays out the reveal bubbles. A pickup goes from PickedUp on a client to CmdPickedUp on the
 * server. The server rolls a replacement trinket for that slot, sends it through RpcReplaceTrinket
 * and retires the chest once trinketsLeft reaches zero. Each frame Update drives ApperanceLogic,
 * which reads the shared synced state to choose bobbing, cross-out and animator state.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Mirror;
using Rewired;
using DG.Tweening;

public class ChestTrinketController : TrinketDropController
{
    /// <summary>
    /// Seconds between the opened flag turning true and openFinished being set, which moves the
    /// animator from the Open states to the Remaining states.
    /// </summary>
    private const float CHEST_OPEN_TIME = 0.75f;

    private ChestValues chestValues;

    [Header("References")]
    [SerializeField] private GeneralBobbingController bobbingPointer;
    [SerializeField] private SpriteRenderer waterFoamSprite, crossOutSprite;
    [SerializeField] private Transform playerInUsePoint, playerDonePoint;

    [Header("Trinket")]
    [SerializeField] private List<TrinketContentObject> trinketContents = new List<TrinketContentObject>();
    [SerializeField] private ChestAniState aniState = ChestAniState.Water;
    [SerializeField] protected TrinketRevealBubbleController[] revealBubbles = new TrinketRevealBubbleController[4];
    /// <summary>
    /// Synced from the server. chestInUseIndex is -1 when no player is using the chest, and every
    /// "in use" check compares against -1. trinketsLeftStart is compared with the real player count
    /// to detect a player leaving.
    /// </summary>
    [SerializeField] [SyncVar] private int trinketsToShow = 4, trinketsLeft = 4, trinketsLeftStart = 4, chestInUseIndex = -1, chestIndex = -1;

    [Header("Chest Values")]
    [SerializeField] [SyncVar(hook = "CallChestOpenFinish")] private bool opened = false;
    [SerializeField] private bool openFinished = false;
    /// <summary>
    /// Per local player slot on this machine, whether that player has already taken a trinket from
    /// this chest. It is indexed by local player index up to the local player count, so the array
    /// must have at least that many entries.
    /// </summary>
    [SerializeField] private bool[] localPlayerTrinketTaken = new bool[4];

    [Header("Animators")]
    [SerializeField] private RuntimeAnimatorController animatorChestCommon, animatorChestRare, animatorChestLegend, animatorChestCursed;

    [Header("Audio")]
    [SerializeField] private FMODAudio audioClose;
    [SerializeField] private FMODAudio audioOpenCommon, audioOpenRare, audioOpenLegend, audioOpenCursed, audioTrinketDrop;

    [SerializeField] private float revealBubblesOffsetBetween = 0.6f;
    [SerializeField] private Color greyedOutColor = Color.white;

    private Animator ani;
    private int Ani_Water, Ani_Closed, Ani_Close, Ani_Empty;
    private int Ani_Remaining4, Ani_Remaining3, Ani_Remaining2, Ani_Remaining1;
    private int Ani_Open4, Ani_Open3, Ani_Open2, Ani_Open1;
    protected override void Awake()
    {
        base.Awake();
        ani = sr.GetComponent<Animator>();
        CreateAniStates();
    }

    protected override void Update()
    {
        base.Update();

        if (setup)
        {
            ApperanceLogic();

            if (isServer)
            {
                TakeAwayDisconnectedPlayerTrinket();
            }
        }
    }

    public override void Activate()
    {
        base.Activate();
        // Pooled chests are reused, so every per-use flag is cleared here. The taken array is also
        // reallocated so earlier players do not appear to have already withdrawn.
        opened = false;
        ResetChestInUseIndex();
        openFinished = false;

        localPlayerTrinketTaken = new bool[4];
        for (int i = 0; i < localPlayerTrinketTaken.Length; i++)
        {
            localPlayerTrinketTaken[i] = false;
        }

        // Undo greyed out sprite (assuming the chest might have been taken by a local player)
        sr.color = Color.white;
        crossOutSprite.enabled = false;
    }

    [Server]
    public void ServerSetTrinketContent(ChestValues _chestValues)
    {
        chestIndex = _chestValues.ChestIndex;

        // Both counters start at the same amount. TakeAwayDisconnectedPlayerTrinket later lowers
        // trinketsLeftStart independently when players leave.
        trinketsLeft = _chestValues.TrinketAmount;
        trinketsLeftStart = _chestValues.TrinketAmount;
        trinketsToShow = _chestValues.TrinketsToShow;
        SetDespawnAfterTime(_chestValues.DespawnAfterTime);

        RpcSetTrinketContent(_chestValues);
    }

    [ClientRpc]
    public void RpcSetTrinketContent(ChestValues _chestValues)
    {
        chestValues = _chestValues;

        rarity = _chestValues.Rarity;

        trinketContents.Clear();

        for (int i = 0; i < _chestValues.TrinketsToShow; i++)
        {
            TrinketContentObject tco;
            // If the type is not in the dictionary, tco is left null and a null entry is added.
            // The bubble loop below and RevealBubbleReorganize treat such a slot as empty.
            Singleton<ContentManager>.Instance.GetAllTrinketDictionary().TryGetValue(_chestValues.Trinkets[i], out tco);
            trinketContents.Add(tco);
        }

        SetChestRarityValues();

        // Set ani state
        if (rarity == RarityType.Common) { ani.runtimeAnimatorController = animatorChestCommon; }
        else if (rarity == RarityType.Rare) { ani.runtimeAnimatorController = animatorChestRare; }
        else if (rarity == RarityType.Epic) { ani.runtimeAnimatorController = animatorChestLegend; }
        else if (rarity == RarityType.Cursed) { ani.runtimeAnimatorController = animatorChestCursed; }
        
        // Place comic bubbles in right point
        for (int i = 0; i < revealBubbles.Length; i++)
        {
            // Any bubble beyond the shown trinkets, or for a trinket type that could not be
            // resolved, is scaled to zero so only real contents appear.
            if (i < trinketContents.Count && trinketContents[i] != null)
            {
                revealBubbles[i].SetIconSprite(trinketContents[i].Icon);
                revealBubbles[i].SetBackingColor(trinketContents[i].TrinketRarity);
                revealBubbles[i].SetLocalScale(Vector3.one);
            }
            else
            {
                revealBubbles[i].SetLocalScale(Vector3.zero);
            }
        }

        // Uses the synced trinketsToShow rather than the list count, so the centring matches the
        // server's value.
        RevealBubbleReorganize(trinketsToShow);
    }

    public void PickedUp(int _index, int _localIndex)
    {
        // Only the slot index goes to the server. Marking this local player as done and greying
        // the sprite happen at once on this client and are not synced.
        CmdPickedUp(_index);

        localPlayerTrinketTaken[_localIndex] = true;
        sr.color = greyedOutColor;
    }

    [Command(requiresAuthority = false)]
    private void CmdPickedUp(int _index)
    {
        // Rejects out-of-range slots and pickups from an already empty chest, so trinketsLeft
        // never goes below zero through this path.
        if (_index < 0 || _index >= trinketsToShow || _index >= revealBubbles.Length || trinketsLeft < 1)
            return;

        trinketsLeft--;

        // Frees the chest so another player can use it after this pickup.
        ResetChestInUseIndex();

        bool goodGuess = false;
        TrinketType newTrinket = TrinketType.BigPockets;
        // Rerolls until the result matches none of the trinkets currently shown. The slot
        // therefore shows a trinket that is not already on display when it refills. Null slots are
        // ignored in the comparison.
        while (!goodGuess)
        {
            goodGuess = true;

            // Choose random trinket
            newTrinket = TrinketManager.Instance.GetRandomTrinketByRarity(PoolManager.Instance.GetRarityChestChance(rarity), RandomSeedOffsetType.ChestType);

            for (int i = 0; i < trinketContents.Count; i++)
            {
                if (trinketContents[i] != null && trinketContents[i].Trinket == newTrinket)
                {
                    goodGuess = false;
                }
            }
        }

        RpcReplaceTrinket(_index, newTrinket);

        // Once the last trinket is gone, the server marks the chest unavailable and destroys it
        // after a delay.
        if (trinketsLeft < 1)
        {
            SetAvailable(false);
            StartCoroutine(DelayedDestroy());
        }
    }

    [ClientRpc]
    private void RpcReplaceTrinket(int _index, TrinketType _trinket)
    {
        // Keeps the local list and chestValues.Trinkets in step, so a later GetChestValues call
        // reports the refilled slot.
        trinketContents[_index] = Singleton<ContentManager>.Instance.GetTrinketOfType(_trinket);
        chestValues.Trinkets[_index] = _trinket;
        revealBubbles[_index].SetIconSprite(trinketContents[_index].Icon);
        revealBubbles[_index].SetBackingColor(trinketContents[_index].TrinketRarity);

        revealBubbles[_index].CallGrowShrinkTween();

        // trinketsLeft here is the client's synced copy, so the close sound is played only when
        // that copy shows the chest is empty.
        if (trinketsLeft < 1)
            audioClose.PlayOneShot();
    }

    [ClientRpc]
    private void RpcRemoveTrinket(int _index, int _trinketsLeft)
    {
        trinketContents[_index] = null;
        revealBubbles[_index].SetIconSprite(null);
        // Clears the slot and recentres the remaining bubbles around the new count supplied by the
        // caller.
        RevealBubbleReorganize(_trinketsLeft);
        
        if (_trinketsLeft < 1)
            audioClose.PlayOneShot();
    }

    public void ChooseNextLocalPlayer(int _lastLocalIndex)
    {
        bool noPlayer = true;
        // Hands the chest to the first local player who has not taken a trinket, is not the one
        // who just finished and is alive in the Normal state. That player's movement is locked and
        // the server is asked to verify the chest for them.
        for (int i = 0; i < Singleton<MainManager>.Instance.GetLocalPlayerCount(); i++)
        {
            if (!localPlayerTrinketTaken[i] && _lastLocalIndex != i && GameManager.Instance.TryGetGamePlayer(i) != null && GameManager.Instance.TryGetGamePlayer(i).GetLivingState() == LivingState.Normal)
            {
                InputHandlerManager.Instance.SetMenuPlayerInControl(i, true); // Lock player movement
                GameManager.Instance.TryGetGamePlayer(i).SetPotentialTrinketPickup(this, true);
                GameManager.Instance.TryGetGamePlayer(i).CmdVerifyChest(chestIndex, true);
                noPlayer = false;
                break;                
            }
        }
        // If no local player qualifies, the game manager records that no local player is at a
        // chest.
        if (noPlayer) { GameManager.Instance.SetLocalPlayerInChestIndex(-1); }
    }

    [Server]
    public void SetChestOpened(bool _on)
    {
        opened = _on;
    }

    private void CallChestOpenFinish(bool _oldValue, bool _newValue)
    {
        // Runs only on the closed-to-open change, so resetting opened to false in Activate does
        // not count a mission step or replay the opening.
        if (!_oldValue && _newValue)
        {
            Singleton<MissionManager>.Instance.CallMissionUpdate(MissionTaskType.OpenChest, 1);

            StartCoroutine(ChestOpen());
        }
    }

    private IEnumerator ChestOpen()
    {
        PlayOpenAudio();
        yield return CoolFunctions.GetWait(CHEST_OPEN_TIME);
        openFinished = true;
        // The shine effect stops once the opening has finished, and from then on GetFullOpened
        // returns true.
        shineParticleSystem.Stop();
    }

    private void PlayOpenAudio()
    {
        if (rarity == RarityType.Cursed) { audioOpenCursed.PlayOneShot(); }
        else if (rarity == RarityType.Epic) { audioOpenLegend.PlayOneShot(); }
        else if (rarity == RarityType.Rare) { audioOpenRare.PlayOneShot(); }
        else { audioOpenCommon.PlayOneShot(); }
    }

    public TrinketContentObject GetTrinketContent(int _index)
    {
        return trinketContents[_index];
    }

    public List<TrinketContentObject> GetTrinketContentList()
    {
        return trinketContents;
    }

    public bool GetFullOpened()
    {
        return opened && openFinished;
    }

    public ChestValues GetChestValues()
    {
        return chestValues;
    }

    public bool GetLocalPlayerTrinketTaken(int _localIndex)
    {
        return localPlayerTrinketTaken[_localIndex];
    }

    /// <summary>
    /// Returns true when every local player index below the local player count has taken a trinket.
    /// With zero local players the loop never runs and the result is true.
    /// </summary>
    public bool GetAllLocalPlayersTrinketTaken()
    {
        bool trinketTaken = true;
        for (int i = 0; i < MainManager.Instance.GetLocalPlayerCount(); i++)
        {
            if (!localPlayerTrinketTaken[i])
            {
                trinketTaken = false;
                break;
            }
        }
        return trinketTaken;
    }

    public override bool GetAvailable()
    {
        // A chest is only usable when the base conditions hold, it is resting on land and at least
        // one trinket is left.
        return base.GetAvailable() && groundState == GroundState.Land && trinketsLeft > 0;
    }

    public bool GetChestInUse()
    {
        return !(chestInUseIndex == -1);
    }

    public int GetChestInUseIndex()
    {
        return chestInUseIndex;
    }

    public int GetChestIndex()
    {
        return chestIndex;
    }

    public Transform GetPlayerInUsePoint()
    {
        return playerInUsePoint;
    }

    public Transform GetPlayerDonePoint()
    {
        return playerDonePoint;
    }

    [Server]
    public void SetChestInUseIndex(int _index)
    {
        chestInUseIndex = _index;
    }

    public void ResetChestInUseIndex()
    {
        chestInUseIndex = -1;
    }

    [Command(requiresAuthority = false)]
    public void CmdResetChestInUseIndex()
    {
        ResetChestInUseIndex();
    }

    private void SetChestRarityValues()
    {
        // The drift speed is the chest's speed scaled by the global wind and then by a rarity
        // factor. For example, speed 2 and wind 1.5 give 3, and a Rare chest then drifts at 2.7.
        // Common only sets the poof scale and leaves currentSpeed as it was.
        float wind = speed * GameManager.Instance.GetWindSpeed();

        if (rarity == RarityType.Common) { poofScale = 1f; }
        else if (rarity == RarityType.Epic) { currentSpeed = wind * 0.8f; poofScale = 1.5f; }
        else if (rarity == RarityType.Cursed) { currentSpeed = wind * 0.75f; poofScale = 1.5f; }
        else if (rarity == RarityType.Rare) { currentSpeed = wind * 0.9f; poofScale = 1.25f; }
    }

    private void SetAniState(ChestAniState _ani)
    {
        aniState = _ani;
    }

    protected override void SetGroundState(GroundState _groundState)
    {
        // While a player is using the chest it cannot switch to water, so the chest stays on land
        // during a pick.
        if (_groundState == GroundState.Water && GetChestInUse()) { return; }
        groundState = _groundState;
    }

    private void ApperanceLogic()
    {
        // Called every frame after setup. It recomputes the whole visual state from the ground
        // state, the synced counters and the local taken flags.
        bool noWithdrawelLeft = GetAllLocalPlayersTrinketTaken();

        if (groundState == GroundState.Water)
        {
            SetAniState(ChestAniState.Water);
            waterFoamSprite.enabled = true;
            bobbingPointer.SetBobType(BobType.Clear);

            TryWaterGivePlayerRandomTrinket();
        }
        else
        {
            waterFoamSprite.enabled = false;

            // Bobbing if not reveal trinket
            if (groundState != GroundState.Air)
            {
                // The chest bobs as an invitation only when some local player can still take a
                // trinket, nobody is using it and no player is revealing. It holds still when a
                // local player is revealing while another room player uses it.
                if (!noWithdrawelLeft && !GetChestInUse() && !anyPlayerReveal) { bobbingPointer.SetBobType(BobType.Bob); }
                else if (!noWithdrawelLeft && localPlayerReveal && GetChestInUse() && chestInUseIndex != GameManager.Instance.GetLocalRoomPlayerIndex()) { bobbingPointer.SetBobType(BobType.Still); }
                else { bobbingPointer.SetBobType(BobType.Clear); }
            }
            else
            {
                bobbingPointer.SetBobType(BobType.Clear);
            }

            //check to see if all the local players have already withdrawn from the chest, then show the cross
            if (localPlayerReveal && noWithdrawelLeft && trinketsLeft > 0) { crossOutSprite.enabled = true; }
            else { crossOutSprite.enabled = false; }

            //check opened or not
            if (!opened){ SetAniState(ChestAniState.Closed); }
            else if (trinketsLeft < 1) { SetAniState(ChestAniState.Close); }
            else if (openFinished)
            {
                // After opening has finished, the animator shows how many bottles remain. For
                // example, trinketsLeft 3 gives "Bottles Left 3". Any count outside 1–4 falls to
                // Empty.
                if (trinketsLeft == 4) { SetAniState(ChestAniState.Remaining4); }
                else if (trinketsLeft == 3) { SetAniState(ChestAniState.Remaining3); }
                else if (trinketsLeft == 2) { SetAniState(ChestAniState.Remaining2); }
                else if (trinketsLeft == 1) { SetAniState(ChestAniState.Remaining1); }
                else { SetAniState(ChestAniState.Empty); }
            }
            else if (!openFinished)
            {
                // While the opening animation is still playing, counts other than 4, 3 or 2 use
                // Open1.
                if (trinketsLeft == 4) { SetAniState(ChestAniState.Open4); }
                else if (trinketsLeft == 3) { SetAniState(ChestAniState.Open3); }
                else if (trinketsLeft == 2) { SetAniState(ChestAniState.Open2); }
                else { SetAniState(ChestAniState.Open1); }
            }
        }

        int state = GetAniState();
        // A zero-length crossfade on layer 0 switches the animator to the chosen state
        // immediately. It is applied every frame.
        ani.CrossFade(state, 0, 0);
    }

    /// <summary>
    /// Spaces the bubbles of non-null slots evenly around x = 0, using offset × (position − (n + 1)
    /// / 2). With n = 3 and an offset of 0.6, the three bubbles move to −0.6, 0 and 0.6. The loop
    /// runs over trinketContents but indexes revealBubbles, so revealBubbles needs at least as many
    /// entries.
    /// </summary>
    protected void RevealBubbleReorganize(int _trinketsToShow)
    {
        int currentIndex = 0;
        for (int i = 0; i < trinketContents.Count; i++)
        {
            if (trinketContents[i] == null)
            {
                // The shrink starts only from full scale, so a bubble that is already hidden or
                // already shrinking is not restarted.
                if (revealBubbles[i].GetTransform().localScale == Vector3.one)
                {
                    revealBubbles[i].GetTransform().DOKill(false);
                    revealBubbles[i].SetLocalScale(Vector3.one);
                    revealBubbles[i].GetTransform().DOScale(Vector3.zero, shrinkTime).SetEase(shrinkEase);
                }
                continue;
            }

            currentIndex++;
            // Any running tween is killed and the scale reset before the move, so overlapping
            // reorganizations do not fight over the same transform.
            revealBubbles[i].GetTransform().DOKill(false);
            revealBubbles[i].SetLocalScale(Vector3.one);
            revealBubbles[i].GetTransform().DOLocalMoveX(revealBubblesOffsetBetween * ((float)currentIndex - ((float)_trinketsToShow + 1f) / 2f), shrinkTime, false).SetEase(shrinkEase);
        }
    }

    #region Animations
    private void CreateAniStates()
    {
        // Full-path state hashes. They must match the state names in every rarity's animator
        // controller, because the same hashes are used whichever controller is assigned.
        Ani_Water = Animator.StringToHash("Base.Water");
        Ani_Closed = Animator.StringToHash("Base.Closed");
        Ani_Close = Animator.StringToHash("Base.Close");
        Ani_Empty = Animator.StringToHash("Base.Empty");

        Ani_Open4 = Animator.StringToHash("Base.Open Bottle 4");
        Ani_Open3 = Animator.StringToHash("Base.Open Bottle 3");
        Ani_Open2 = Animator.StringToHash("Base.Open Bottle 2");
        Ani_Open1 = Animator.StringToHash("Base.Open Bottle 1");

        Ani_Remaining4 = Animator.StringToHash("Base.Bottles Left 4");
        Ani_Remaining3 = Animator.StringToHash("Base.Bottles Left 3");
        Ani_Remaining2 = Animator.StringToHash("Base.Bottles Left 2");
        Ani_Remaining1 = Animator.StringToHash("Base.Bottles Left 1");
    }

    private int GetAniState()
    {
        // Maps the enum to a cached hash. Closed and any unmatched value fall through to
        // Ani_Closed.
        if (aniState == ChestAniState.Water) { return Ani_Water; }
        else if (aniState == ChestAniState.Close) { return Ani_Close; }
        else if (aniState == ChestAniState.Empty) { return Ani_Empty; }
        
        else if (aniState == ChestAniState.Open4) { return Ani_Open4; }
        else if (aniState == ChestAniState.Open3) { return Ani_Open3; }
        else if (aniState == ChestAniState.Open2) { return Ani_Open2; }
        else if (aniState == ChestAniState.Open1) { return Ani_Open1; }

        else if (aniState == ChestAniState.Remaining4) { return Ani_Remaining4; }
        else if (aniState == ChestAniState.Remaining3) { return Ani_Remaining3; }
        else if (aniState == ChestAniState.Remaining2) { return Ani_Remaining2; }
        else if (aniState == ChestAniState.Remaining1) { return Ani_Remaining1; }

        else { return Ani_Closed; }
    }
    #endregion

    protected override void SortingOrderUpdate()
    {
        CoolFunctions.SortingOrderUpdate(sortingGroup, srTrans.position.y);
    }

    protected override void RevealBubbleSizeLogic(bool _someonesRevealing)
    {
        // Once every local player has taken a trinket, the bubbles are hidden immediately instead
        // of running the base grow and shrink.
        if (GetAllLocalPlayersTrinketTaken())
        {
            grow = false;
            revealBubbleParent.DOKill(false);
            revealBubbleParent.localScale = Vector3.zero;
        }
        else
        {
            base.RevealBubbleSizeLogic(_someonesRevealing);
        }
    }

    protected override void ToggleRevealBubble()
    {
        // The bubbles can only be toggled after the chest has been opened.
        if (opened) { base.ToggleRevealBubble(); }
    }

    protected override void DespawnAfterTimer()
    {
        // A chest in use is not despawned, so a player mid-pick keeps it. Otherwise its remaining
        // bottles are dropped first.
        if (!GetChestInUse()) 
        {
            ChestBottleExplode();
            base.DespawnAfterTimer();
        }
    }

    private void ChestBottleExplode()
    {
        // Drops at most trinketsLeft bottles, taking non-null slots in order. For example, with
        // trinketsLeft 2 and slots [A, null, B, C], A and B drop.
        int trinketAmount = trinketsLeft;
        if (trinketAmount > 0)
        {
            for (int i = 0; i < trinketContents.Count; i++)
            {
                if (trinketContents[i] != null && trinketAmount > 0)
                {
                    ChestBottleDrop(i, false);
                    trinketAmount--;
                }
            }
        }
    }

    public void ChestBottleDrop(int _index, bool _playerChosen)
    {
        if (_playerChosen)
            audioTrinketDrop.PlayOneShot();

        // Each dropped bottle spawns as an air drop from the chest's position, aimed at the
        // closest raft with an upward offset.
        SpawnValues sv = new SpawnValues(trans.position, SpawnDropStyle.ClosestRaftUpOffset, SpawnDropObjectStyle.Default);

        PoolManager.Instance.CmdSpawnBottleTrinketAirDrop(trinketContents[_index].Trinket, sv);
    }

    [Server]
    protected void TakeAwayDisconnectedPlayerTrinket()
    {
        // Fires when the real player count falls below the count recorded at start. The top slot
        // (start − 1) is then treated as the leaver's. For example, going from 4 to 3 players
        // checks index 3. An untaken trinket for that slot is removed, and any use of the chest by
        // that index is cleared.
        if (trinketsLeftStart > GameManager.Instance.GetRealGamePlayersCount())
        {
            int index = trinketsLeftStart - 1;
            if (GetChestInUseIndex() == index)
            {
                ResetChestInUseIndex();
            }
            if (!localPlayerTrinketTaken[index])
            {
                trinketsLeft--;
                if (trinketsLeft < 1)
                {
                    SetAvailable(false);
                    StartCoroutine(DelayedDestroy());
                }
            }
            // Re-baselines to the current count, so the same departure is not processed again on
            // later frames.
            trinketsLeftStart = GameManager.Instance.GetRealGamePlayersCount();
        }
    }

    protected override void PoofDeathEffect()
    {
        // Poof size follows the rarity scale set in SetChestRarityValues.
        PoolManager.Instance.RpcSpawnPoofEffect(trans.position, false, poofScale);
    }

    protected void TryWaterGivePlayerRandomTrinket()
    {
        // Check if this should give the player that picked up this chest a random trinket
        if (GetChestInUse() && GetChestInUseIndex() == GameManager.Instance.GetLocalRoomPlayerIndex())
        {
            // If the local player was using the chest when it reached water, the chest screen
            // picks a trinket for them at random. Clearing the in-use index afterwards stops this
            // from repeating on the next frame.
            GameManager.Instance.GetGameCanvas().GetChestTrinketScreen().ChooseRandomChestTrinket();
            ResetChestInUseIndex();

            Debug.Log("The chest went into water, the player got a random trinket!");
        }
    }
}
