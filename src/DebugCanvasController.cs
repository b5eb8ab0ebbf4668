/*
 * Runs an in-game debug panel for a networked session, and removes itself in Start unless the
 * config debug flag is set. Update polls the 0 key to open or close the command panel and the U
 * key to flip UI display, then refreshes the optional value readouts. Each submenu toggle swaps
 * its screen with the main command screen and moves the selected button through MainManager. Three
 * coroutines fill the trinket, super raft and enemy submenus with pooled buttons. Most command
 * methods pass through CanDoStuff, then call a singleton manager and rewrite their button's label
 * from the state read back.
 */
using Steamworks;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Mirror;
using Torrolin.Works;

public class DebugCanvasController : NetworkBehaviour
{
    /// <summary>
    /// debugCommandsCanvasGroup follows the active flag. Whether debugValuesCanvasGroup is shown is
    /// also the condition that makes RefreshDebugTexts write its texts each frame.
    /// </summary>
    [Header("Main Canvas Groups")]
    [SerializeField] GameObject debugCommandsCanvasGroup = null;
    [SerializeField] GameObject debugValuesCanvasGroup = null;
    [SerializeField] GameObject lagBuddyCanvasGroup = null;
    [SerializeField] GameObject timeBuddyCanvasGroup = null;

    [Header("Canvas Groups")]
    [SerializeField] ScreenPlusFirstButton mainCommands = null;
    [SerializeField] ScreenPlusFirstButton trinketCommands = null;
    [SerializeField] ScreenPlusFirstButton superRaftCommands = null;
    [SerializeField] ScreenPlusFirstButton enemySpawnCommands = null;
    [SerializeField] ScreenPlusFirstButton waveBiomeCommands = null;
    [SerializeField] ScreenPlusFirstButton spawnCommands = null;
    [SerializeField] ScreenPlusFirstButton toggleCommands = null;
    [SerializeField] ScreenPlusFirstButton moneyCommands = null;
    [SerializeField] ScreenPlusFirstButton krakenCommands = null;
    [SerializeField] ScreenPlusFirstButton unlockCommands = null;

    [Header("References")]
    [SerializeField] EnemySpawnController enemySpawnController = null;
    [SerializeField] Transform trinketBackButtonTransform = null;
    [SerializeField] Transform superRaftBackButtonTransform = null;
    [SerializeField] Transform enemySpawnBackButtonTransform = null;
    /// <summary>
    /// RefreshButtons hides these lists: game-only buttons when no GameManager exists, server-only
    /// buttons on clients. Nothing shown here turns them back on.
    /// </summary>
    [SerializeField] List<GameObject> gameOnlyButtons = new List<GameObject>();
    [SerializeField] List<GameObject> serverOnlyButtons = new List<GameObject>();

    [Header("Text References")]
    [SerializeField] TMP_Text tokensLeftText = null;
    [SerializeField] TMP_Text totalMoneyText = null;
    [SerializeField] TMP_Text damageDealtText = null;
    [SerializeField] TMP_Text eggAnimalDamageDealtText = null;
    [SerializeField] TMP_Text miscDamageDealtText = null;
    [SerializeField] TMP_Text deathCountText = null;
    [SerializeField] TMP_Text enemyCountText = null;
    [SerializeField] TMP_Text bulletCountText = null;

    [Header("Button Texts")]
    [SerializeField] TMP_Text headerText = null;
    [SerializeField] TMP_Text maxRaftText = null; 
    [SerializeField] TMP_Text enemySpawnActiveText = null; 
    [SerializeField] TMP_Text enemyHealthActiveText = null; 
    [SerializeField] TMP_Text raftOwnershipText = null; 
    [SerializeField] TMP_Text colliderVisualActiveText = null;
    [SerializeField] TMP_Text lockerInShopText = null;
    [SerializeField] TMP_Text invincibilityText = null;
    [SerializeField] TMP_Text awesomeText = null;
    [SerializeField] TMP_Text debugValueActiveText = null;
    [SerializeField] TMP_Text maxExperienceText = null;
    [SerializeField] TMP_Text delayedGameOverText = null;
    [SerializeField] TMP_Text trainingDummyText = null;

    /// <summary>
    /// True while the command panel is open. Only the 0 key in CheckToToggle flips it, and
    /// CanDoStuff requires it, so no gated command works while the panel is closed.
    /// </summary>
    bool active = false;

    void Start()
    {
        // Returning here skips the delayed refresh, the console change and the three
        // button-building coroutines below.
        if (!ConfigManager.Instance.GetDebug())
        {
            Destroy(gameObject);
            return;
        }

        // Runs once, half a second after Start, so isServer and GameManager.Instance are read at
        // that later moment rather than during Start.
        Invoke("RefreshButtons", 0.5f);
        DebugPlusManager.Instance.ToggleDebugConsole(false);

        // The three coroutines run independently of each other, and each first waits half a
        // second.
        StartCoroutine(SetupTrinketButtons());
        StartCoroutine(SetupSuperRaftButtons());
        StartCoroutine(SetupEnemySpawnButtons());
    }

    void Update()
    {
        CheckToToggle();
        RefreshDebugTexts();
    }

    public void CheckToToggle()
    {
        // Input counts outside menus, or inside a menu once the game is over. The null check comes
        // first so GetGameOver is never called without a GameManager.
        bool validForDebugInput = !MainManager.Instance.GetInMenu() || (GameManager.Instance != null && GameManager.Instance.GetGameOver());

        if (ConfigManager.Instance.GetDebug() && validForDebugInput)
        {
            if (Input.GetKeyDown(KeyCode.Alpha0))
            {
                // On closing, every submenu is shut first, so the panel opens again on the main
                // screen only.
                active = !active;

                if (!active)
                {
                    CloseAllScreens();
                }

                debugCommandsCanvasGroup.SetActive(active);
                // Called on both open and close. On close active is already false, so CanDoStuff
                // fails and the call does nothing. Only the parent group is hidden then.
                ToggleMainCommandsMenu(true);
            }

            if (Input.GetKeyDown(KeyCode.U))
            {
                OptionsManager.Instance.SetDisplayUI(!OptionsManager.Instance.GetDisplayUI());
            }
        }
    }

    /// <summary>
    /// The shared gate for commands: the panel must be open and the config debug flag must still be
    /// set.
    /// </summary>
    public bool CanDoStuff()
    {
        return active && ConfigManager.Instance.GetDebug();
    }

    void RefreshButtons()
    {
        if (!isServer)
        {
            headerText.text = "Debug Screen" + "\n" + "(Client Version)";
        }
        else
        {
            headerText.text = "Debug Screen" + "\n" + "(Server Version)";
        }

        if (GameManager.Instance == null)
        {
            foreach (GameObject gameOnlyButton in gameOnlyButtons)
            {
                gameOnlyButton.SetActive(false);
            }
        }
        if (!isServer)
        {
            foreach (GameObject serverOnlyButton in serverOnlyButtons)
            {
                serverOnlyButton.SetActive(false);
            }
        }
    }

    void RefreshDebugTexts()
    {
        // The readouts are written only inside a game and while the values group is visible, so
        // the hidden panel costs nothing per frame.
        if (GameManager.Instance != null && debugValuesCanvasGroup.activeSelf)
        {
            tokensLeftText.text = "Tokens Left: " + GameManager.Instance.GetTotalWaveTokensLeftToKill().ToString() + "/" + GameManager.Instance.GetTotalWaveTokensToSpawn();
            totalMoneyText.text = "Total Money: " + GameStatsManager.Instance.GetMoneyTotal().ToString();
            eggAnimalDamageDealtText.text = "Egg Damage Dealt: " + (CoolFunctions.ConvertToDecimalPlace2(GameStatsManager.Instance.GetEggAnimalDamageDealt()) * 10);
            miscDamageDealtText.text = "Misc Damage Dealt: " + (CoolFunctions.ConvertToDecimalPlace2(GameStatsManager.Instance.GetMiscDamageDealt()) * 10);
            enemyCountText.text = "Enemy Count: " + GameManager.Instance.GetEnemySpawnController().GetEnemyDictionaryCount();
            bulletCountText.text = "Bullet Count: " + PoolManager.Instance.GetBulletCount();

            // The local player can be null. In that case the general readouts above still update,
            // but the per-player damage and death texts keep their last values.
            if (GameManager.Instance.GetLocalGamePlayer() != null)
            {
                // Per-player stats in GameStatsManager are looked up by the player's stat index,
                // not by the player object.
                int statIndex = GameManager.Instance.GetLocalGamePlayer().GetStatIndex();
                damageDealtText.text = "Damage Dealt: " + (CoolFunctions.ConvertToDecimalPlace2(GameStatsManager.Instance.GetDamageDealt(statIndex)) * 10);
                deathCountText.text = "Deaths: " + CoolFunctions.ConvertToDecimalPlace2(GameStatsManager.Instance.GetDeaths(statIndex));
            }
        }
    }

    /// <summary>
    /// Same pattern as the other submenu toggles. Opening hides the main screen, shows the submenu
    /// and selects its first button. Closing reverses this, and ToggleMainCommandsMenu(true)
    /// selects the main first button. The submenu selection must come after the main toggle,
    /// because hiding the main screen also selects the main first button.
    /// </summary>
    public void ToggleTrinketMenu(bool _on)
    {
        if (CanDoStuff())
        {
            ToggleMainCommandsMenu(!_on);

            trinketCommands.MainScreen.SetActive(_on);
            if (_on) MainManager.Instance.SetEventSystemButton(trinketCommands.FirstButton, true);
        }
    }

    public void ToggleSuperRaftMenu(bool _on)
    {
        if (CanDoStuff())
        {
            ToggleMainCommandsMenu(!_on);

            superRaftCommands.MainScreen.SetActive(_on);
            if (_on) MainManager.Instance.SetEventSystemButton(superRaftCommands.FirstButton, true);
        }
    }

    public void ToggleEnemySpawnMenu(bool _on)
    {
        if (CanDoStuff())
        {
            ToggleMainCommandsMenu(!_on);

            enemySpawnCommands.MainScreen.SetActive(_on);
            if (_on) MainManager.Instance.SetEventSystemButton(enemySpawnCommands.FirstButton, true);
        }
    }

    public void ToggleWaveBiomeMenu(bool _on)
    {
        if (CanDoStuff())
        {
            ToggleMainCommandsMenu(!_on);

            waveBiomeCommands.MainScreen.SetActive(_on);
            if (_on) MainManager.Instance.SetEventSystemButton(waveBiomeCommands.FirstButton, true);
        }
    }

    public void ToggleSpawnMenu(bool _on)
    {
        if (CanDoStuff())
        {
            ToggleMainCommandsMenu(!_on);

            spawnCommands.MainScreen.SetActive(_on);
            if (_on) MainManager.Instance.SetEventSystemButton(spawnCommands.FirstButton, true);
        }
    }

    public void ToggleKrakenMenu(bool _on)
    {
        // Closing the unlock screen first shows the main screen. When _on is true it is hidden
        // again just below, so this moves the view from the unlock screen to the kraken screen.
        ToggleUnlockMenu(false);

        if (CanDoStuff())
        {
            ToggleMainCommandsMenu(!_on);

            krakenCommands.MainScreen.SetActive(_on);
            if (_on) MainManager.Instance.SetEventSystemButton(krakenCommands.FirstButton, true);
        }
    }

    public void ToggleMoneyMenu(bool _on)
    {
        if (CanDoStuff())
        {
            ToggleMainCommandsMenu(!_on);

            moneyCommands.MainScreen.SetActive(_on);
            if (_on) MainManager.Instance.SetEventSystemButton(moneyCommands.FirstButton, true);
        }
    }

    public void ToggleUnlockMenu(bool _on)
    {
        if (CanDoStuff())
        {
            ToggleMainCommandsMenu(!_on);

            unlockCommands.MainScreen.SetActive(_on);
            if (_on) MainManager.Instance.SetEventSystemButton(unlockCommands.FirstButton, true);
        }
    }

    public void ToggleToggleMenu(bool _on)
    {
        if (CanDoStuff())
        {
            ToggleMainCommandsMenu(!_on);

            toggleCommands.MainScreen.SetActive(_on);
            if (_on) MainManager.Instance.SetEventSystemButton(toggleCommands.FirstButton, true);
        }
    }

    public void ToggleMainCommandsMenu(bool _on)
    {
        if (CanDoStuff())
        {
            mainCommands.MainScreen.SetActive(_on);
            // Because CanDoStuff already requires active, this always selects the main first
            // button at this point.
            MainManager.Instance.SetEventSystemButton(active ? mainCommands.FirstButton : null, true);
        }
    }

    public void ToggleDebugValues()
    {
        if (CanDoStuff())
        {
            // Flips the values group. The label then reads the group's new state, so the text
            // always matches what is shown.
            debugValuesCanvasGroup.SetActive(!debugValuesCanvasGroup.activeSelf);
            debugValueActiveText.text = debugValuesCanvasGroup.activeSelf ? "Debug Values" + "\n" + "ON" : "Debug Values" + "\n" + "OFF";
        }
    }

    /// <summary>
    /// Unlike the submenus, the lag and time tools select no button when opened. They only hide the
    /// main screen while they are up.
    /// </summary>
    public void ToggleLagBuddy(bool _on)
    {
        if (CanDoStuff())
        {
            ToggleMainCommandsMenu(!_on);

            lagBuddyCanvasGroup.SetActive(_on);
        }
    }

    public void ToggleTimeBuddy(bool _on)
    {
        if (CanDoStuff())
        {
            ToggleMainCommandsMenu(!_on);

            timeBuddyCanvasGroup.SetActive(_on);
        }
    }

    /// <summary>
    /// Not gated by CanDoStuff, because CheckToToggle calls it right after active turns false. It
    /// leaves the main screen and the values group as they are.
    /// </summary>
    public void CloseAllScreens()
    {
        timeBuddyCanvasGroup.SetActive(false);
        lagBuddyCanvasGroup.SetActive(false);

        toggleCommands.MainScreen.SetActive(false);
        unlockCommands.MainScreen.SetActive(false);
        moneyCommands.MainScreen.SetActive(false);
        krakenCommands.MainScreen.SetActive(false);
        spawnCommands.MainScreen.SetActive(false);
        waveBiomeCommands.MainScreen.SetActive(false);
        enemySpawnCommands.MainScreen.SetActive(false);
        superRaftCommands.MainScreen.SetActive(false);
        trinketCommands.MainScreen.SetActive(false);
    }

    // Spawn commands

    public void SpawnRandomBottle()
    {
        // Spawn commands need both the debug gate and a room in the game state. If either is
        // missing, the click does nothing.
        if (CanDoStuff() && MainManager.Instance.GetGameRoomStateIsGame())
        {
            PoolManager.Instance.CmdSpawnBottleTrinket(true);
        }
    }

    public void SpawnRandomChest()
    {
        if (CanDoStuff() && MainManager.Instance.GetGameRoomStateIsGame())
        {
            PoolManager.Instance.CmdSpawnChestTrinket(true);
        }
    }

    public void SpawnRandomEggAnimal()
    {
        if (CanDoStuff() && MainManager.Instance.GetGameRoomStateIsGame())
        {
            PoolManager.Instance.CmdSpawnEgg(true);
        }
    }

    public void SpawnRandomSailor()
    {
        if (CanDoStuff() && MainManager.Instance.GetGameRoomStateIsGame())
        {
            PoolManager.Instance.CmdSpawnSailor(true);
        }
    }

    public void SpawnRandomBarrel()
    {
        if (CanDoStuff() && MainManager.Instance.GetGameRoomStateIsGame())
        {
            PoolManager.Instance.CmdSpawnBarrel(true);
        }
    }

    // Spawning buttons

    IEnumerator SetupTrinketButtons()
    {
        yield return CoolFunctions.GetWait(0.5f);

        // With no TrinketManager the coroutine ends and the trinket submenu stays empty.
        if (TrinketManager.Instance != null)
        {
            // Polls every half second until the trinket dictionary holds more than one entry. If
            // it never does, this loop keeps waiting.
            while (ContentManager.Instance.GetAllTrinketDictionary().Count <= 1)
            {
                yield return CoolFunctions.GetWait(0.5f);
            }

            // Copies the dictionary values into a list so they can be walked by index.
            List<TrinketContentObject> allTrinkets = new List<TrinketContentObject>(ContentManager.Instance.GetAllTrinketDictionary().Values);

            for (int i = 0; i < allTrinkets.Count; i++)
            {
                // Each button comes from a pool, gets a reference back to this canvas and its
                // content object, and is parented under the submenu screen.
                DebugTrinketButtonController tmpDebugController = PoolManager.Instance.GetDebugTrinketButtonPool().Spawn().GetComponent<DebugTrinketButtonController>();
                tmpDebugController.SetDebugCanvas(this);
                tmpDebugController.SetTrinket(allTrinkets[i]);
                tmpDebugController.SetTransformParent(trinketCommands.MainScreen.transform);
            }

            // Puts the back button after every spawned button in the child order, so it comes last
            // among the screen's children.
            trinketBackButtonTransform.SetAsLastSibling();
        }
    }

    IEnumerator SetupSuperRaftButtons()
    {
        yield return CoolFunctions.GetWait(0.5f);

        // No wait for content here: only the rafts listed when the half-second delay ends get
        // buttons. Rafts at any level other than Super are skipped.
        for (int i = 0; i < ContentManager.Instance.GetAllRaftsList().Count; i++)
        {
            RaftContentObject raftCO = ContentManager.Instance.GetAllRaftsList()[i];

            if (raftCO.RaftLevel == RaftLevel.Super)
            {
                DebugSuperRaftButtonController tmpDebugController = PoolManager.Instance.GetDebugSuperRaftButtonPool().Spawn().GetComponent<DebugSuperRaftButtonController>();
                tmpDebugController.SetDebugCanvas(this);
                tmpDebugController.SetSuperRaft(raftCO);
                tmpDebugController.SetTransformParent(superRaftCommands.MainScreen.transform);
            }
        }

        // Unlike the trinket and enemy setups, this runs even when no buttons were made.
        superRaftBackButtonTransform.SetAsLastSibling();
    }

    IEnumerator SetupEnemySpawnButtons()
    {
        yield return CoolFunctions.GetWait(0.5f);

        // Without an assigned spawn controller, no enemy buttons are built and the back button
        // order is left alone.
        if (enemySpawnController != null)
        {
            for (int i = 0; i < enemySpawnController.GetAllEnemies().Count; i++)
            {
                EnemyContentObject enemyCO = enemySpawnController.GetAllEnemies()[i];
                DebugEnemySpawnButtonController tmpDebugController = PoolManager.Instance.GetDebugEnemySpawnButtonPool().Spawn().GetComponent<DebugEnemySpawnButtonController>();
                tmpDebugController.SetDebugCanvas(this);
                tmpDebugController.SetEnemyContent(enemyCO);
                tmpDebugController.SetTransformParent(enemySpawnCommands.MainScreen.transform);
            }

            enemySpawnBackButtonTransform.SetAsLastSibling();
        }
    }

    // Money commands

    public void AddMoney()
    {
        // Money needs a room in the game state. Coins and bottles below do not.
        if (CanDoStuff() && MainManager.Instance.GetGameRoomStateIsGame())
        {
            GameStatsManager.Instance.AddMoney(100);
        }
    }

    public void AddCoins()
    { 
        if (CanDoStuff())
        {
            // Inside a run, coins go to the per-run GameStatsManager. Otherwise they go to
            // StatsManager.
            if (GameStatsManager.Instance != null)
            {
                GameStatsManager.Instance.AddCoin(100);
            }
            else
            {
                StatsManager.Instance.GainCoins(100);
            }
        }
    }

    public void AddBottles()
    {
        if (CanDoStuff())
        {
            // Bottles always go to StatsManager, whatever the room state.
            StatsManager.Instance.GainBottles(100);
        }
    }

    // New commands

    public void TeleportEnemiesToMiddleScreen()
    {
        if (CanDoStuff() && MainManager.Instance.GetGameRoomStateIsGame())
        {
            if (enemySpawnController != null)
            {
                enemySpawnController.TeleportEnemiesToMiddleScreen();
            }
        }
    }

    public void MaxRafts()
    {
        // On success the label is left alone. On failure it says ACCESS DENIED and keeps saying it
        // until something else rewrites it.
        if (CanDoStuff() && MainManager.Instance.GetGameRoomStateIsGame())
        {
            RaftManager.Instance.CmdEnableAllRafts();
            return;
        }

        maxRaftText.text = "ACCESS DENIED";
    }

    public void Revive()
    {
        if (CanDoStuff() && MainManager.Instance.GetGameRoomStateIsGame())
        {
            // Commands aimed at the player act only on the local player, and do nothing if there
            // is none.
            if (GameManager.Instance.GetLocalGamePlayer() != null)
            {
                GameManager.Instance.GetLocalGamePlayer().TryToRevive();
            }
        }
    }

    public void ToggleInvincibility()
    {
        if (CanDoStuff() && MainManager.Instance.GetGameRoomStateIsGame())
        {
            if (GameManager.Instance.GetLocalGamePlayer() != null)
            {
                // Flips the flag, then reads it back for the label. The text follows the player's
                // actual value, not the requested one.
                GameManager.Instance.GetLocalGamePlayer().SetDebugInvincibility(!GameManager.Instance.GetLocalGamePlayer().GetDebugInvincibility());

                invincibilityText.text = GameManager.Instance.GetLocalGamePlayer().GetDebugInvincibility() ? "Invincibility" + "\n" + "On" : "Invincibility" + "\n" + "Off";
            }
        }
    }

    public void ToggleAwesome()
    {
        if (CanDoStuff() && MainManager.Instance.GetGameRoomStateIsGame())
        {
            if (GameManager.Instance.GetLocalGamePlayer() != null)
            {
                GameManager.Instance.GetLocalGamePlayer().SetAwesome(!GameManager.Instance.GetLocalGamePlayer().GetAwesome());

                awesomeText.text = GameManager.Instance.GetLocalGamePlayer().GetAwesome() ? "Awesome" + "\n" + "On" : "Awesome" + "\n" + "Off";
            }
        }
    }

    public void ToggleMaxExperience()
    {
        if (CanDoStuff() && MainManager.Instance.GetGameRoomStateIsGame())
        {
            // Flips the max-experience flag kept in GameStatsManager and reads it back for the
            // label.
            GameStatsManager.Instance.SetDebugMaxExperience(!GameStatsManager.Instance.GetDebugMaxExperience());

            maxExperienceText.text = GameStatsManager.Instance.GetDebugMaxExperience() ? "Max Experience" + "\n" + "On" : "Max Experience" + "\n" + "Off";
        }
    }

    public void ToggleColliderVisuals()
    {
        if (CanDoStuff())
        {
            // This and the other DebugPlusManager toggles follow one pattern: flip the manager's
            // flag, then set the label from the value read back.
            DebugPlusManager.Instance.SetShowColliderVisuals(!DebugPlusManager.Instance.GetShowColliderVisuals());

            colliderVisualActiveText.text = DebugPlusManager.Instance.GetShowColliderVisuals() ? "Show Colliders" + "\n" + "ON" : "Show Colliders" + "\n" + "OFF";
        }
    }

    public void ToggleLockerInShop()
    {
        if (CanDoStuff())
        {
            DebugPlusManager.Instance.SetLockerInShop(!DebugPlusManager.Instance.GetLockerInShop());

            lockerInShopText.text = DebugPlusManager.Instance.GetLockerInShop() ? "Shop Locker" + "\n" + "ON" : "Shop Locker" + "\n" + "OFF";
        }
    }

    public void SkipTutorial()
    {
        // Needs a GameManager rather than a game room state.
        if (CanDoStuff() && GameManager.Instance != null)
        {
            GameManager.Instance.EndTutorial();
        }
    }

    public void CompleteAllMissions()
    {
        if (CanDoStuff())
        {
            // Sends a DebugCompleteAll mission update with the count 50 through MissionManager.
            MissionManager.Instance.CallMissionUpdate(MissionTaskType.DebugCompleteAll, 50);
        }
    }

    public void ToggleEnemyHealth()
    {
        if (CanDoStuff())
        {
            DebugPlusManager.Instance.SetShowEnemyHealth(!DebugPlusManager.Instance.GetShowEnemyHealth());

            enemyHealthActiveText.text = DebugPlusManager.Instance.GetShowEnemyHealth() ? "Enemy HP" + "\n" + "ON" : "Enemy HP" + "\n" + "OFF";
        }
    }

    public void ToggleEnemiesSpawning()
    {
        // Only the server can switch spawning. Clients, or a closed panel, get ACCESS DENIED on
        // the label. That text stays until a successful toggle rewrites it.
        if (CanDoStuff() && isServer)
        {
            enemySpawnController.SetActive(!enemySpawnController.GetActive());

            enemySpawnActiveText.text = enemySpawnController.GetActive() ? "Enemies" + "\n" + "ON" : "Enemies" + "\n" + "OFF";
            return;
        }

        enemySpawnActiveText.text = "ACCESS DENIED";
    }

    public void ToggleShowRaftOwnership()
    {
        if (CanDoStuff())
        {
            DebugPlusManager.Instance.SetShowRaftOwnership(!DebugPlusManager.Instance.GetShowRaftOwnership());

            raftOwnershipText.text = DebugPlusManager.Instance.GetShowRaftOwnership() ? "Raft Ownership" + "\n" + "ON" : "Raft Ownership" + "\n" + "OFF";
        }
    }

    public void ToggleDelayedGameOver()
    {
        if (CanDoStuff())
        {
            DebugPlusManager.Instance.SetDelayedGameOver(!DebugPlusManager.Instance.GetDelayedGameOver());

            delayedGameOverText.text = DebugPlusManager.Instance.GetDelayedGameOver() ? "Delayed Game Over" + "\n" + "ON" : "Delayed Game Over" + "\n" + "OFF";
        }
    }

    public void ToggleTrainingDummies()
    {
        if (CanDoStuff())
        {
            DebugPlusManager.Instance.SetTrainingDummiesInGame(!DebugPlusManager.Instance.GetTrainingDummiesInGame());

            trainingDummyText.text = DebugPlusManager.Instance.GetTrainingDummiesInGame() ? "Training Dummies" + "\n" + "ON" : "Training Dummies" + "\n" + "OFF";
        }
    }

    // Unlocks

    public void SetKrakenKills(int _kills)
    {
        // Not gated by CanDoStuff. It writes the stat, then rebuilds the statue only when a hub is
        // loaded.
        StatsManager.Instance.SetKrakenSwarmWins(_kills);

        if (HubManager.Instance != null)
        {
            HubManager.Instance.GetKrakenStatueTransform().GetComponent<HubKrakenStatueController>().RefreshStatue();
        }
    }

    public void SetSuperKrakenBeat(bool _beat)
    {
        // Same flow as SetKrakenKills: write the persistent stat, then refresh the hub statue if
        // there is one.
        StatsManager.Instance.SetBeatSuperKraken(_beat);

        if (HubManager.Instance != null)
        {
            HubManager.Instance.GetKrakenStatueTransform().GetComponent<HubKrakenStatueController>().RefreshStatue();
        }
    }

    public void UnlockAllTrinkets()
    {
        // The unlock commands pass through the gate and then call ContentManager's debug unlock
        // methods.
        if (CanDoStuff())
        {
            ContentManager.Instance.DebugUnlockAllTrinkets();
        }
    }

    public void UnlockAllShopCosmetics()
    {
        if (CanDoStuff())
        {
            ContentManager.Instance.DebugUnlockAllShopCosmetics();
        }
    }

    public void UnlockAllPunchCards()
    {
        if (CanDoStuff())
        {
            ContentManager.Instance.DebugUnlockAllPunchCards();
        }
    }
}

/// <summary>
/// Serializable so that each screen and its first-selected button can be set as one entry in the
/// inspector.
/// </summary>
[System.Serializable]
public class ScreenPlusFirstButton
{
    public GameObject MainScreen;
    public GameObject FirstButton;
}
