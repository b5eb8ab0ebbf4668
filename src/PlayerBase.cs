/*
 * Drives a networked player avatar on top of EntityBase. Every client refreshes appearance, ground
 * and animation state each frame, but only the owning client reads input to move, aim, shoot,
 * build rafts, fire the character's active ability, emote and ping. The loadout (character, skin,
 * weapon, hammer, banner, emotes) comes from the room player or MainManager, and Command/ClientRpc
 * pairs relay those choices to every client. Build charge and ability cooldown are local timers
 * that get turned into raft counts and fill ratios. Per frame the order is FirstUpdate, then
 * AuthorityUpdate for the owner only, then LastUpdate; physics velocity and aim run in
 * FixedUpdate.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using FMODUnity;
using Mirror;
using Rewired;
using Torrolin.Works;
using Steamworks;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Color = UnityEngine.Color;
using Debug = UnityEngine.Debug;
using Quaternion = UnityEngine.Quaternion;
using RaycastHit2D = UnityEngine.RaycastHit2D;
using Vector2 = UnityEngine.Vector2;
using Vector3 = UnityEngine.Vector3;

public class PlayerBase : EntityBase
{
	/// <summary>
	/// Upper bound applied in GetHealthMax through Mathf.Min, so a healthMax of 15 is still
	/// reported as 12.
	/// </summary>
	protected const float HEALTH_MAX = 12f;

	protected const float BREATH_MAX = 6f;

	protected const float HEIGHT_MAX = 16f;

	/// <summary>
	/// Cap on currentSpeed in SetMovementSpeed, applied after every trinket and status multiplier
	/// and before knockback and MOVEMENT_MODIFER are added.
	/// </summary>
	protected const float SPEED_MAX = 0.75f;

	protected const float BUILD_BASE_RANGE = 4f;

	/// <summary>
	/// Seconds BuildCooldown lets buildHardWaitTime stay on before clearing it itself, so building
	/// resumes even if TRpcVerifyRaftBuilt never arrives for a request.
	/// </summary>
	protected const float BUILD_HARD_WAIT_FALLBACK_TIME = 0.75f;

	protected const float PICKUP_CHECK_DISTANCE = 0.5f;

	/// <summary>
	/// Threshold for timeOnRaft in GetChauncyWaterReserveOver, which decides when the Shark's
	/// bubble helmet pops outside safe biomes.
	/// </summary>
	protected const float CHAUNCY_SUFFOCATE_START_TIME = 2.5f;

	protected const float HAMMER_DEFAULT_OFFSET = 0.5f;

	/// <summary>
	/// Delay after a command swap before the grenade end point and out-of-range line appear;
	/// ChangeCommandState resets the timer.
	/// </summary>
	protected const float GRENADE_END_POINT_RENDER_WAIT_TIME = 0.025f;

	protected const float GHOST_PORTAL_COOLDOWN = 2f;

	protected const float GHOST_SOUL_PICKUP_VALUE = 0.2f;

	protected const float GHOST_SOUL_CHARGE_VALUE = 0.025f;

	/// <summary>
	/// Fraction of the gap that each movingDirection axis closes per FixedUpdate. Pushing right
	/// from rest gives x = 0.2, 0.36, 0.488 and so on toward 1.
	/// </summary>
	protected const float MOVE_LERP_SPEED = 0.2f;

	/// <summary>
	/// Multiplier applied to moveSpeed on every SetMovementSpeed call, after the lerp toward the
	/// target speed.
	/// </summary>
	protected const float MOVE_FRIC_DEFAULT = 0.2f;

	/// <summary>
	/// Friction used for 0.125 s by MoveFricSlow when the player reverses direction on normal
	/// footing.
	/// </summary>
	protected const float MOVE_FRIC_TURN_AROUND = 0.1f;

	/// <summary>
	/// Friction swapped in while standing on a Frozen raft; Movement only swaps it in when the
	/// current friction equals the default.
	/// </summary>
	protected const float MOVE_FRIC_FROZEN = 0.9f;

	/// <summary>
	/// Friction MoveFricSlow uses when a reversal happens on a Frozen raft.
	/// </summary>
	protected const float MOVE_FRIC_FROZEN_TURN_AROUND = 0.5f;

	/// <summary>
	/// Scales MOVE_ACCEL or MOVE_DECEL on Frozen rafts, so speed changes take about forty times
	/// longer than normal.
	/// </summary>
	protected const float MOVE_FROZEN_ACEEL_MODIFIER = 0.025f;

	/// <summary>
	/// Ceiling for windSpeedInWater before the DeadFish trinket lowers it.
	/// </summary>
	protected const float WIND_SPEED_MAX = 1.5f;

	/// <summary>
	/// Units per second that windSpeedInWater gains, so reaching 1.5 from rest takes 1.2 s.
	/// </summary>
	protected const float WIND_SPEED_ACCELERATION = 1.25f;

	protected const float EMOTE_DURATION = 1.25f;

	/// <summary>
	/// Seconds the emote button must be held before the emote wheel opens instead of sending slot 0
	/// on release.
	/// </summary>
	protected const float EMOTE_WHEEL_SHOW_TIME = 0.125f;

	/// <summary>
	/// Length of the emote spam window; it restarts whenever an emote is accepted and clears
	/// emoteCounter once it runs out.
	/// </summary>
	protected const float EMOTE_SPAM_TIME = 4f;

	protected const int EMOTE_SPAM_MAX = 4;

	protected const float PING_CHECK_DISTANCE = 0.5f;

	protected const float PING_SPAM_TIME = 5f;

	/// <summary>
	/// Pings allowed per PING_SPAM_TIME window when more than one player is in the session.
	/// </summary>
	protected const int PING_SPAM_MAX = 5;

	[Header("Player Synced Stats")]
	[SyncVar]
	[SerializeField]
	protected int roomIndex;

	[SyncVar]
	[SerializeField]
	protected int localIndex;

	[SyncVar]
	[SerializeField]
	protected string playerName = "Player";

	/// <summary>
	/// Set only through SetAniState. Every client feeds it to playerAnimator in ApperanceLogic, and
	/// many checks treat Emerge, HiFive, InChest and Dead as states.
	/// </summary>
	[SyncVar]
	[SerializeField]
	protected PlayerAniState aniState;

	/// <summary>
	/// Off means no ability is running; Regular and Advanced are set by the ability coroutines and
	/// read by the IsX helper methods.
	/// </summary>
	[SyncVar]
	[SerializeField]
	protected ActiveAbilityState activeAbilityState;

	/// <summary>
	/// Current sprite scale written to srTrans each frame. ChauncyApperanceLogic eases it toward
	/// zero or toward spriteSizeGoTo and resets both to 1 when no Shark ability is running.
	/// </summary>
	[SyncVar]
	[SerializeField]
	protected float spriteSize = 1f;

	[SyncVar]
	[SerializeField]
	protected float spriteSizeGoTo = 1f;

	[SyncVar]
	[SerializeField]
	protected bool inMenu;

	/// <summary>
	/// Compared with CHAUNCY_SUFFOCATE_START_TIME; this class never writes it.
	/// </summary>
	[SyncVar]
	[SerializeField]
	protected float timeOnRaft;

	[SyncVar]
	[SerializeField]
	protected bool usingChest;

	/// <summary>
	/// Always floor(buildCooldown / maxBuildCooldown), recomputed in BuildCooldown and in
	/// SetupCharacterContent.
	/// </summary>
	[SyncVar]
	[SerializeField]
	protected int raftsAvailable;

	[Header("Player Stats")]
	[SerializeField]
	protected bool playerSetup;

	[SerializeField]
	protected float moveSpeed;

	[SerializeField]
	protected float currentSpeed;

	[SerializeField]
	protected float breathLeft = BREATH_MAX;

	[Header("Player Content Objects")]
	[SerializeField]
	protected CharacterContentObject characterContentObject;

	[SerializeField]
	protected SkinContentObject skinContentObject;

	[SerializeField]
	protected HammerContentObject hammerContentObject;

	/// <summary>
	/// One slot per emote wheel position; SetupAllEmoteContent fills exactly five, and
	/// IsEmoteSpotInRange bounds every network-supplied slot against this length.
	/// </summary>
	[SerializeField]
	protected EmoteContentObject[] emoteContentObjects = new EmoteContentObject[5];

	[SerializeField]
	protected BannerContentObject bannerContentObject;

	[SerializeField]
	protected RaftContentObject superRaftContentObject;

	[Header("Ghost Content Objects")]
	[SerializeField]
	protected WeaponContentObject ghostWeaponContentObject;

	[SerializeField]
	protected HammerContentObject ghostHammerContentObject;

	[Header("Player References")]
	[SerializeField]
	protected PlayerAnimatorController playerAnimator;

	[SerializeField]
	protected Transform hammerObject;

	[SerializeField]
	protected SpriteRenderer hammerSprite;

	[SerializeField]
	protected TMP_Text usernameText;

	[SerializeField]
	protected EmoteController emoteController;

	[SerializeField]
	protected SpriteRenderer loadingSpinner;

	[SerializeField]
	protected Transform cursorHalfwayTrans;

	[SerializeField]
	protected PlayerDistanceSearcherController playerDistanceSearcher;

	[SerializeField]
	protected PlayerEffectSpriteIconHandler playerEffectIconHandler;

	[Header("Effects")]
	[SerializeField]
	protected ParticleMaterialEditController dashEffect;

	[SerializeField]
	protected ParticleSystem waterCircleEffect;

	[SerializeField]
	protected SpriteRenderer chauncyWaterFoam;

	[SerializeField]
	protected BubbleHelmetAnimatorController bubbleHelmetAni;

	[SerializeField]
	protected SingleAnimatorController fastSwimEffect;

	[Header("Active Abilities")]
	[SyncVar(hook = "OnTogglePlayerBodyAttackActive")]
	[SerializeField]
	protected ActiveAbilityState playerBodyAttackActive;

	[SerializeField]
	protected PlayerAttackController playerBodyAttack;

	[SerializeField]
	protected PlayerAttackController robotoElectricExplosion;

	[SerializeField]
	protected GameObject betaPowerSlideEffect;

	[Header("Materials")]
	[SerializeField]
	protected Material groundDashMaterial;

	[SerializeField]
	protected Material waterDashMaterial;

	[Header("Hammer Tweens")]
	[SerializeField]
	protected Ease hammerBuildEase;

	[SerializeField]
	protected float hammerBuildTime = 0.25f;

	[SerializeField]
	protected Ease hammerRiseEase;

	[SerializeField]
	protected float hammerRiseTime = 0.25f;

	[Header("Prompts")]
	[SerializeField]
	protected Prompt promptFire;

	[SerializeField]
	protected Prompt promptBuild;

	[SerializeField]
	protected Prompt promptSuperBuild;

	[SerializeField]
	protected Prompt promptCommandSwap;

	[SerializeField]
	protected Prompt promptInteract;

	[SerializeField]
	protected Prompt promptGhostAbility;

	[Header("UI")]
	[SerializeField]
	protected CanvasGroup dropCanvasGroup;

	[SerializeField]
	protected Image dropFillImage;

	/// <summary>
	/// Angle of the smoothed movingDirection, kept in sync so remote instances can orient slide art
	/// and the Shark's fast-swim effect.
	/// </summary>
	[SyncVar]
	protected float movingAngle;

	[SyncVar]
	protected float trueMovingAngle;

	/// <summary>
	/// While true, Movement zeroes velocity but still clamps position; RoughLanding sets it and
	/// DelayLockMovement clears it.
	/// </summary>
	protected bool lockMovement;

	protected bool lockMoveDirection;

	protected bool lockAimDirection;

	protected bool lockFacingRight;

	/// <summary>
	/// Wind push for the Penguin in water. It grows in PlayerWindSpeedInWater and is zeroed
	/// whenever the Penguin is in neither water nor an ability.
	/// </summary>
	protected float windSpeedInWater;

	/// <summary>
	/// Reset by SetGroundState when the state changes; WaterShoes stays active only while this is
	/// below its trinket-derived window.
	/// </summary>
	protected float timeInCurrentGroundState;

	/// <summary>
	/// Build charge. One ordinary raft costs maxBuildCooldown, and BuildCooldown stops adding once
	/// charge reaches maxBuildCooldown * raftsMax.
	/// </summary>
	protected float buildCooldown;

	protected float maxBuildCooldown;

	/// <summary>
	/// Smoothed input direction: each axis is lerped toward -1, 0 or 1 and the vector is normalized
	/// when its length exceeds 1.
	/// </summary>
	protected Vector2 movingDirection = Vector2.zero;

	/// <summary>
	/// Raw input direction with each axis snapped to -1, 0 or 1. It decides inputMoving and detects
	/// reversals.
	/// </summary>
	protected Vector2 trueMovingDirection = Vector2.zero;

	protected Vector2 lastMovingDirection = Vector2.zero;

	protected Vector2 lastTrueMovingDirection = Vector2.zero;

	/// <summary>
	/// Fixed heading of a Human dodge roll, set when the roll starts and followed for its whole
	/// duration.
	/// </summary>
	protected Vector2 rollingDirection = Vector2.zero;

	/// <summary>
	/// Speed factor applied while an active ability runs; each ability coroutine sets its own
	/// value, and the Penguin's eases toward 0.025 during a slide.
	/// </summary>
	protected float mutateAbilitySpeed = 1f;

	protected float currentMoveFric = MOVE_FRIC_DEFAULT;

	/// <summary>
	/// Seconds spent waiting for a build reply; once it reaches BUILD_HARD_WAIT_FALLBACK_TIME,
	/// BuildCooldown lifts the wait.
	/// </summary>
	protected float buildHardWaitFallbackCooldown;

	/// <summary>
	/// True between sending a build request and the server's verification, and blocks further
	/// builds meanwhile.
	/// </summary>
	protected bool buildHardWaitTime;

	/// <summary>
	/// Recomputed each frame in UpdateRaftVariables from character stock, trinkets and ghost state.
	/// </summary>
	protected int raftsMax;

	/// <summary>
	/// Counts down from EMOTE_DURATION; a new emote is sent only once it reaches zero.
	/// </summary>
	protected float emoteDuration;

	protected float emoteHoldTime;

	protected bool emoteWheelActive;

	protected bool emoteWheelAttempt;

	protected float emoteSpamTime;

	/// <summary>
	/// Emotes accepted in the current spam window, compared against EMOTE_SPAM_MAX in CanEmote.
	/// </summary>
	protected float emoteCounter;

	protected float pingSpamTime;

	protected float pingCounter;

	/// <summary>
	/// Half-extents of the box Movement clamps the player into, centred on maxDistanceOffset.
	/// </summary>
	protected Vector2 maxDistanceSize = new Vector2(5f, 5f);

	protected Vector2 maxDistanceOffset = Vector2.zero;

	protected bool inputShooting;

	protected bool inputShootingPress;

	protected bool inputShootingRelease;

	protected bool inputActiveAbility;

	protected bool inputActiveAbilityPress;

	protected bool inputMoving;

	protected bool inputAiming;

	/// <summary>
	/// Emote index chosen for each wheel slot, kept so CheckRoomPlayerEmotes can spot changes.
	/// Awake pre-fills it so slot writes never go out of range.
	/// </summary>
	private List<int> emoteIndexes = new List<int>();

	/// <summary>
	/// The last applied loadout indexes; CheckRoomPlayerLoadout compares them with the room
	/// player's values to decide what to rebuild.
	/// </summary>
	private int characterIndex;

	private int skinIndex;

	private int weaponIndex;

	private int hammerIndex;

	private int bannerIndex;

	protected float accountLevel;

	protected int characterLevel;

	/// <summary>
	/// Nearest interactable the owner is touching; InteractableInsideRange replaces it only with a
	/// closer one.
	/// </summary>
	protected InteractableBase interactableInRange;

	/// <summary>
	/// Grid cell of the last raft built by holding fire, so holding the button over one cell builds
	/// only once; reset to -1 on release.
	/// </summary>
	protected int lastBuiltRaftIndex = -1;

	/// <summary>
	/// Grid cell of the last super build, so holding the ability button does not upgrade the same
	/// cell again; reset to -1 on release.
	/// </summary>
	protected int lastBuiltRaftUpgradeIndex = -1;

	/// <summary>
	/// True while prompts are hidden or time is scaled, so PromptLogic redraws prompts once play
	/// resumes at normal speed.
	/// </summary>
	protected bool promptTimeFrozen;

	protected float grenadeEndPointRenderTime;

	/// <summary>
	/// Seconds gathered toward the character's ActiveAbilityCooldown (2 s as a ghost), reported as
	/// a ratio by ActiveAbilityCooldown.
	/// </summary>
	protected float activeAbilityCooldown;

	protected Coroutine activeAbilityCoroutine;

	/// <summary>
	/// Synced lock that makes SetAniState ignore new states, except Dead or an explicit override,
	/// until LockAniState clears it.
	/// </summary>
	[SyncVar]
	protected bool lockAniState;

	protected CameraController mainCamera;

	protected Transform hammerSpriteTrans;

	protected ParticleSystem characterParticleSystem1;

	protected SRBTNetworkRoomPlayer roomPlayerRef;

	protected override void Awake()
	{
		base.Awake();
		// Cached because HammerSpriteBuild tweens this transform on every build.
		hammerSpriteTrans = hammerSprite.transform;
		// Fills one zero per emote slot so emoteIndexes can be indexed by slot right away.
		for (int i = 0; i < ContentManager.MAX_EMOTES; i++)
		{
			emoteIndexes.Add(0);
		}
	}

	protected override void Update()
	{
		base.Update();
		FirstUpdate();
		// Authority and late logic need loaded character content, a living avatar and an assigned
		// playerIndex; FirstUpdate runs regardless.
		if (!(characterContentObject == null) && livingState != LivingState.Dead && playerIndex != -1)
		{
			if (GetIsOwned())
			{
				AuthorityUpdate();
			}
			LastUpdate();
		}
	}

	protected override void FixedUpdate()
	{
		base.FixedUpdate();
		ScaleUpdate();
		// Dead or unassigned players are held still; otherwise only the owner drives aim, movement
		// and knockback decay.
		if (livingState == LivingState.Dead || playerIndex == -1)
		{
			rb.velocity = Vector2.zero;
		}
		else if (GetIsOwned())
		{
			Aim();
			Movement();
			DecayKnockback();
		}
	}

	/// <summary>
	/// Runs on every client each frame. Raft limits are refreshed first so later steps and the
	/// owner's build logic use current values.
	/// </summary>
	protected virtual void FirstUpdate()
	{
		UpdateRaftVariables();
		GroundLogic();
		AirLogic();
		ApperanceLogic();
		NonExistantLogic();
		ColorFlashLogic();
		SortingOrderUpdate();
		ShowUsernameText();
		LoadingSpinnerLogic();
	}

	/// <summary>
	/// Owner-only per-frame work. CheckInputs runs near the end, so ShootLogic, BuildLogic and
	/// ActiveAbility act on the input flags read in the previous frame.
	/// </summary>
	protected virtual void AuthorityUpdate()
	{
		ToggleCommandState();
		ShootLogic();
		WeaponLineRendererLogic();
		BuildLogic();
		ActiveAbility();
		CameraLogic();
		PingLogic();
		CheckTutorialPrompts();
		MenuLogic();
		PromptLogic();
		CheckInputs();
		PlayerEffectDisplayLogic();
	}

	protected virtual void LastUpdate()
	{
		Emote();
		CheckWeaponState();
		CheckHammerState();
	}

	protected override void SlowUpdateActions()
	{
		base.SlowUpdateActions();
		// Polling here keeps remote copies in step with the room player's loadout without running
		// every frame.
		CheckRoomPlayerLoadout();
		AccessibilityChangeLogic();
		if (GetIsOwned())
		{
			if (roomPlayerRef != null)
			{
				// Keeps playerIndex matched to the room player's slot, in case the slot changes
				// after spawn.
				SetPlayerIndex(roomPlayerRef.GetPlayerIndex(localIndex));
			}
			if (currentWeaponContentObject != null && currentWeaponContentObject.Overheat)
			{
				SetOverheatMeter(overheatMeter);
			}
		}
	}

	protected virtual float CheckForMovementHeightTopOffset()
	{
		return 0f;
	}

	protected virtual void BreathLogic()
	{
	}

	protected virtual void AddSubBreath(float _amount, bool _allowDeath = false)
	{
	}

	public override int GetRaftsAvailable()
	{
		return raftsAvailable;
	}

	protected virtual void CameraChestLogic()
	{
	}

	protected override void TriggerCollide(Collider2D _other)
	{
		base.TriggerCollide(_other);
		// Only the owner tracks interactables, and only ones available to this player's index.
		if (_other.CompareTag("Interactable") && GetIsOwned() && _other.TryGetComponent<InteractableBase>(out var result) && result.GetAvailable(playerIndex))
		{
			InteractableInsideRange(result);
		}
	}

	protected override void TriggerExit(Collider2D _other)
	{
		base.TriggerExit(_other);
		if (_other.CompareTag("Interactable") && _other.TryGetComponent<InteractableBase>(out var result) && result.GetAvailable(playerIndex))
		{
			InteractableOutsideRange(result);
		}
	}

	public override bool GetIsShooting()
	{
		if (inputShooting)
		{
			return !overheated;
		}
		return false;
	}

	protected override void ColorFlashLogic()
	{
		if (!PlayerIsLoading())
		{
			base.ColorFlashLogic();
		}
	}

	protected override void SortingOrderUpdate()
	{
		// Sorting offset: +50 inside a chest and +125 in the air or nonexistent, so those states
		// draw above entities at the same height.
		int sortingOrderAdjustment = 0;
		if (aniState == PlayerAniState.InChest)
		{
			sortingOrderAdjustment = 50;
		}
		else if (groundState == GroundState.Air || groundState == GroundState.NonExistant)
		{
			sortingOrderAdjustment = 125;
		}
		CoolFunctions.SortingOrderUpdate(sortingGroup, trans.position.y, sortingOrderAdjustment);
	}

	protected override void AccessibilityChangeLogic()
	{
		if (entityShader != null && entityMat != null && roomPlayerRef != null)
		{
			Color outlineColor = GetOutlineColor();
			// Writes the material only when the outline color actually changed.
			if (outlineColor != entityMat.GetColor("_LineColor"))
			{
				entityMat.SetColor("_LineColor", outlineColor);
			}
		}
	}

	protected override void RoughLanding()
	{
		base.RoughLanding();
		// Shows the Dead pose with a one-second lock and freezes movement for the same second.
		SetAniState(PlayerAniState.Dead, 1f, _overrideLock: true);
		lockMovement = true;
		StartCoroutine(DelayLockMovement(_lockMovement: false, 1f));
	}

	protected override void EntitySetup()
	{
		base.EntitySetup();
		if (GetIsOwned())
		{
			// Owners always start in Build mode.
			SetCommandState(CommandState.Build);
		}
		if (Singleton<OptionsManager>.Instance.GetTutorialActive() && playerIndex == 0)
		{
			Singleton<MainManager>.Instance.GetTutorialInfoController().SetPlayerRef(this);
		}
	}

	protected void CheckRoomPlayerLoadout()
	{
		// Does nothing until a room player exists and marks this slot as playing.
		if (!(roomPlayerRef != null) || !GetRoomPlayerProperties().IsPlaying)
		{
			return;
		}
		// A character change or a Loading placeholder rebuilds the whole character, which also
		// applies the skin; otherwise only the skin is rechecked.
		if (characterIndex != roomPlayerRef.GetCharacterIndex(localIndex) || characterContentObject == null || (characterContentObject != null && characterContentObject.Character == CharacterType.Loading))
		{
			SetupCharacterContent(roomPlayerRef.GetCharacterIndex(localIndex), roomPlayerRef.GetSkinIndex(localIndex));
		}
		else if (skinIndex != roomPlayerRef.GetSkinIndex(localIndex) || skinContentObject == null)
		{
			SetupSkinContent(roomPlayerRef.GetSkinIndex(localIndex));
		}
		if (hammerIndex != roomPlayerRef.GetHammerIndex(localIndex) || hammerContentObject == null)
		{
			SetupHammerContent(roomPlayerRef.GetHammerIndex(localIndex));
		}
		// Compares against weaponContentObject, the base weapon, so a temporary ghost weapon in
		// currentWeaponContentObject is not undone here.
		if (weaponIndex != roomPlayerRef.GetWeaponIndex(localIndex) || weaponContentObject == null)
		{
			SetupWeaponContentByIndex(roomPlayerRef.GetWeaponIndex(localIndex));
		}
		if (bannerIndex != roomPlayerRef.GetBannerIndex(localIndex) || bannerContentObject == null)
		{
			SetupBannerContent(roomPlayerRef.GetBannerIndex(localIndex));
		}
		if (accountLevel != roomPlayerRef.GetAccountLevel())
		{
			SetAccountLevel(roomPlayerRef.GetAccountLevel());
		}
		if (characterLevel != roomPlayerRef.GetCharacterLevel(localIndex))
		{
			SetCharacterLevel(roomPlayerRef.GetCharacterLevel(localIndex));
		}
		if (mainCamera == null)
		{
			SetupCamera();
		}
		if (playerName != roomPlayerRef.GetPlayerName(localIndex))
		{
			SetPlayerName(roomPlayerRef.GetPlayerName(localIndex));
		}
		// Rewritten every poll, so the label follows the synced playerName even when this instance
		// did not set it.
		usernameText.text = GetPlayerName();
		CheckRoomPlayerEmotes();
	}

	protected void CheckRoomPlayerEmotes()
	{
		// Resends a slot whenever its index differs from the room player's or its content object
		// is still empty.
		for (int i = 0; i < emoteIndexes.Count; i++)
		{
			int emoteIndex = roomPlayerRef.GetEmoteIndex(localIndex, i);
			if (emoteIndexes[i] != emoteIndex || emoteContentObjects[i] == null)
			{
				SetupEmoteContent(i, emoteIndex);
			}
		}
	}

	protected virtual void SetupPlayerContent(bool _onlyIfLocal)
	{
		// Equivalent to running when the call is not restricted to the owner or when this instance
		// is owned. The loadout is read from MainManager by localIndex, and the server
		// rebroadcasts it to every client.
		if (!_onlyIfLocal || (_onlyIfLocal && GetIsOwned()))
		{
			CmdSetupPlayerContent(Singleton<MainManager>.Instance.GetCharacterIndex(localIndex), Singleton<MainManager>.Instance.GetWeaponIndex(localIndex), Singleton<MainManager>.Instance.GetSkinIndex(localIndex), Singleton<MainManager>.Instance.GetHammerIndex(localIndex), Singleton<MainManager>.Instance.GetBannerIndex(localIndex));
			SetupAllEmoteContent(Singleton<MainManager>.Instance.GetEmoteIndex(localIndex, 0), Singleton<MainManager>.Instance.GetEmoteIndex(localIndex, 1), Singleton<MainManager>.Instance.GetEmoteIndex(localIndex, 2), Singleton<MainManager>.Instance.GetEmoteIndex(localIndex, 3), Singleton<MainManager>.Instance.GetEmoteIndex(localIndex, 4));
			SetupCamera();
			SetupRaftGridPlayerRef();
		}
	}

	/// <summary>
	/// Callable from any client; the server only relays the indexes to every client.
	/// </summary>
	[Command(requiresAuthority = false)]
	protected virtual void CmdSetupPlayerContent(int _characterIndex, int _weaponIndex, int _skinIndex, int _hammerIndex, int _bannerIndex)
	{
		RpcSetupPlayerContent(_characterIndex, _weaponIndex, _skinIndex, _hammerIndex, _bannerIndex);
	}

	[ClientRpc]
	protected virtual void RpcSetupPlayerContent(int _characterIndex, int _weaponIndex, int _skinIndex, int _hammerIndex, int _bannerIndex)
	{
		// Character goes first because SetupCharacterContent loads the skin, super raft, ghost
		// gear and ability attacks that later steps rely on.
		SetupCharacterContent(_characterIndex, _skinIndex);
		SetupWeaponContentByIndex(_weaponIndex);
		SetupHammerContent(_hammerIndex);
		SetupBannerContent(_bannerIndex);
	}

	protected void SetupCharacterMoves()
	{
		// Reads characterContentObject before the null check that follows, so callers must have
		// loaded a character first.
		canShootOnWater = characterContentObject.CanShootOnWater;
		// The body attack is configured only for characters that define a first special weapon;
		// the electric explosion is always bound to this player.
		if (characterContentObject != null && characterContentObject.SpecialWeaponContent1 != null)
		{
			playerBodyAttack.SetWeaponContent(characterContentObject.SpecialWeaponContent1);
			playerBodyAttack.SetPlayerIndex(playerIndex);
			playerBodyAttack.SetEntity(this);
			playerBodyAttack.SetReal(isServer);
			playerBodyAttack.SetLocalPlayer(GetIsOwned());
			playerBodyAttack.SetColliderSize(characterContentObject.SpecialWeaponContent1.BulletHitboxSize);
			playerBodyAttack.SetColliderOffset(characterContentObject.SpecialWeaponContent1.BulletHitboxOffset);
		}
		robotoElectricExplosion.SetPlayerIndex(playerIndex);
		robotoElectricExplosion.SetEntity(this);
		robotoElectricExplosion.SetReal(isServer);
		robotoElectricExplosion.SetLocalPlayer(GetIsOwned());
	}

	protected void SetupCharacterParticleEffects()
	{
		if (characterContentObject.CharacterParticleEffect1 != null)
		{
			// Spawned under centerTransform so the effect follows the player; the bubble effects
			// emit through it.
			GameObject obj = Object.Instantiate(characterContentObject.CharacterParticleEffect1, centerTransform);
			characterParticleSystem1 = obj.GetComponent<ParticleSystem>();
		}
	}

	public virtual void SetupCharacterContent(int _characterIndex, int _skinIndex)
	{
		characterIndex = _characterIndex;
		// Must come before SetupSkinContent, which indexes this character's skin list.
		characterContentObject = Singleton<ContentManager>.Instance.GetCharacter(_characterIndex);
		SetupSkinContent(_skinIndex);
		// A weekly run replaces the character's default super raft with the weekly raft.
		if (Singleton<OptionsManager>.Instance.GetWeeklyActive())
		{
			SetupSuperRaftContent(Singleton<ContentManager>.Instance.GetWeeklyRaft());
		}
		else
		{
			SetupSuperRaftContent(characterContentObject.DefaultSuperRaft);
		}
		ghostWeaponContentObject = characterContentObject.GhostWeapon;
		ghostHammerContentObject = characterContentObject.GhostHammer;
		SetupCharacterMoves();
		activeAbilityCooldown = characterContentObject.ActiveAbilityCooldown;
		// Starts with a full build charge. It uses raftsMax and maxBuildCooldown from the latest
		// UpdateRaftVariables; with 3 rafts at 2 s each, charge is 6 and raftsAvailable is 3.
		buildCooldown = maxBuildCooldown * (float)raftsMax;
		raftsAvailable = Mathf.FloorToInt(buildCooldown / maxBuildCooldown);
		if (characterContentObject.Character == CharacterType.Shark)
		{
			// Started only for the Shark; the coroutine's loop ends if the character changes.
			StartCoroutine(ChauncyWaterEffects());
		}
		SetupCharacterParticleEffects();
	}

	public void SetupSkinContent(int _skinIndex)
	{
		skinIndex = _skinIndex;
		// Indexes the current character's skin list, so the skin index must be valid for that
		// character.
		skinContentObject = characterContentObject.Skins[_skinIndex];
		playerAnimator.SetCharacterContent(characterContentObject.Character, skinContentObject);
	}

	public void SetupWeaponContentByIndex(int _weaponIndex)
	{
		weaponIndex = _weaponIndex;
		weaponContentObject = Singleton<ContentManager>.Instance.GetWeapon(_weaponIndex);
		SetupWeaponContent(weaponContentObject);
	}

	public void SetupWeaponContent(WeaponContentObject _weaponContent, bool _fullSet = false)
	{
		// A full set also makes this the base weapon and stores its order in MainManager for this
		// local slot.
		if (_fullSet)
		{
			weaponContentObject = _weaponContent;
			Singleton<MainManager>.Instance.SetWeaponIndex(localIndex, _weaponContent.WeaponOrder);
		}
		// Only currentWeaponContentObject is swapped otherwise, which is how the ghost weapon
		// replaces the base weapon temporarily.
		currentWeaponContentObject = _weaponContent;
		weaponController.SetWeapon(currentWeaponContentObject);
		// Weapon and parent offsets are applied only outside a safe biome; shoot and flash points
		// are applied everywhere.
		if (!(GameManager.Instance != null) || !GameManager.Instance.IsSafeBiome())
		{
			weaponObject.localPosition = new Vector3(currentWeaponContentObject.WeaponOffset.x, 0f, 0f);
			weaponParent.localPosition = new Vector3(0f, currentWeaponContentObject.WeaponOffset.y, 0f);
		}
		weaponShootPoint.localPosition = CoolFunctions.GetVector3FromVector2(currentWeaponContentObject.ShootPointOffset);
		muzzleFlashFrontPoint.localPosition = CoolFunctions.GetVector3FromVector2(currentWeaponContentObject.WeaponFrontPointOffset);
		muzzleFlashBackPoint.localPosition = CoolFunctions.GetVector3FromVector2(currentWeaponContentObject.WeaponBackPointOffset);
		weaponBackPoint.localPosition = CoolFunctions.GetVector3FromVector2(currentWeaponContentObject.WeaponBackPointOffset);
		// Starts the weapon ready to fire, since ShootLogic requires shootCooldown to reach the
		// weapon's cooldown.
		shootCooldown = currentWeaponContentObject.ShootCooldown;
		// Sniper and grenade launcher keep the aim line; other weapons start with it hidden until
		// WeaponLineRendererLogic decides.
		ToggleWeaponLineRenderer(currentWeaponContentObject.Weapon == WeaponType.Sniper || currentWeaponContentObject.Weapon == WeaponType.GrenadeLauncher);
		SetupWeaponParticleEffects();
	}

	public void SetupHammerContent(int _hammerIndex)
	{
		hammerIndex = _hammerIndex;
		hammerContentObject = Singleton<ContentManager>.Instance.GetHammer(_hammerIndex);
		hammerSprite.sprite = hammerContentObject.HammerSprite;
	}

	public void SetupBannerContent(int _bannerIndex)
	{
		bannerIndex = _bannerIndex;
		bannerContentObject = Singleton<ContentManager>.Instance.GetBanner(_bannerIndex);
	}

	public void SetupEmoteContent(int _emoteSpot, int _emoteIndex)
	{
		// Records the slot locally first so CheckRoomPlayerEmotes sees no change next poll, then
		// relays through the server.
		emoteIndexes[_emoteSpot] = _emoteIndex;
		CmdSetupEmoteContent(_emoteSpot, _emoteIndex);
	}

	[Command(requiresAuthority = false)]
	protected void CmdSetupEmoteContent(int _emoteSpot, int _emoteIndex)
	{
		// Slot numbers come from the network, so both server and clients bounds-check before
		// indexing.
		if (!IsEmoteSpotInRange(_emoteSpot))
		{
			return;
		}
		RpcSetupEmoteContent(_emoteSpot, _emoteIndex);
	}

	[ClientRpc]
	protected void RpcSetupEmoteContent(int _emoteSpot, int _emoteIndex)
	{
		if (!IsEmoteSpotInRange(_emoteSpot))
		{
			return;
		}
		emoteContentObjects[_emoteSpot] = Singleton<ContentManager>.Instance.GetEmote(_emoteIndex);
		// Only the owning client shows the emote on its own wheel; other clients keep just the
		// content object for playback.
		if (GetIsOwned())
		{
			Singleton<EmoteManager>.Instance.GetEmoteWheel(localIndex).SetupEmote(_emoteSpot, _emoteIndex, Singleton<ContentManager>.Instance.GetEmote(_emoteIndex).EmoteSprite);
		}
	}

	protected void SetupAllEmoteContent(int _emote1, int _emote2, int _emote3, int _emote4, int _emote5)
	{
		// The owner's wheel is filled immediately from local data; the command then copies the
		// content objects to every client.
		EmoteWheelController emoteWheel = Singleton<EmoteManager>.Instance.GetEmoteWheel(localIndex);
		emoteWheel.SetupEmote(0, _emote1, Singleton<ContentManager>.Instance.GetEmote(_emote1).EmoteSprite);
		emoteWheel.SetupEmote(1, _emote2, Singleton<ContentManager>.Instance.GetEmote(_emote2).EmoteSprite);
		emoteWheel.SetupEmote(2, _emote3, Singleton<ContentManager>.Instance.GetEmote(_emote3).EmoteSprite);
		emoteWheel.SetupEmote(3, _emote4, Singleton<ContentManager>.Instance.GetEmote(_emote4).EmoteSprite);
		emoteWheel.SetupEmote(4, _emote5, Singleton<ContentManager>.Instance.GetEmote(_emote5).EmoteSprite);
		CmdSetupAllEmoteContent(_emote1, _emote2, _emote3, _emote4, _emote5);
	}

	[Command(requiresAuthority = false)]
	protected void CmdSetupAllEmoteContent(int _emote1, int _emote2, int _emote3, int _emote4, int _emote5)
	{
		RpcSetupAllEmoteContent(_emote1, _emote2, _emote3, _emote4, _emote5);
	}

	[ClientRpc]
	protected void RpcSetupAllEmoteContent(int _emote1, int _emote2, int _emote3, int _emote4, int _emote5)
	{
		emoteContentObjects[0] = Singleton<ContentManager>.Instance.GetEmote(_emote1);
		emoteContentObjects[1] = Singleton<ContentManager>.Instance.GetEmote(_emote2);
		emoteContentObjects[2] = Singleton<ContentManager>.Instance.GetEmote(_emote3);
		emoteContentObjects[3] = Singleton<ContentManager>.Instance.GetEmote(_emote4);
		emoteContentObjects[4] = Singleton<ContentManager>.Instance.GetEmote(_emote5);
	}

	protected void SetupRaftGridPlayerRef()
	{
	}

	public void SetupSuperRaftContent(RaftContentObject _raftContent)
	{
		superRaftContentObject = _raftContent;
		if (GetIsOwned())
		{
			// Stores the raft order in MainManager only for the owner's own slot.
			Singleton<MainManager>.Instance.SetRaftIndex(localIndex, _raftContent.RaftOrder);
		}
	}

	protected void Movement()
	{
		float heightTopOffset;
		if (IsActionable() && !lockMovement)
		{
			RaftType currentRaftType = raftChecker.GetCurrentRaftType();
			float accel;
			bool slippery = false;
			// Penguin-only: during either slide state the ability speed eases toward 0.025 by one
			// eighth per step, for example 0.5 to about 0.44. Outside a slide the Penguin drifts
			// with the wind in water during a game.
			if (characterContentObject != null && characterContentObject.Character == CharacterType.Penguin && livingState == LivingState.Normal)
			{
				if (activeAbilityState == ActiveAbilityState.Advanced)
				{
					mutateAbilitySpeed = Mathf.Lerp(mutateAbilitySpeed, 0.025f, 1f / 8f);
				}
				else if (activeAbilityState == ActiveAbilityState.Regular)
				{
					mutateAbilitySpeed = Mathf.Lerp(mutateAbilitySpeed, 0.025f, 1f / 8f);
				}
				else if (groundState == GroundState.Water && Singleton<MainManager>.Instance.GetGameRoomStateIsGame())
				{
					PlayerWindSpeedInWater();
				}
				else
				{
					windSpeedInWater = 0f;
				}
			}
			if (!lockMoveDirection)
			{
				// Each axis is read against the shared dead zone; inside it the axis eases back
				// toward 0.
				float deadZoneValue = Singleton<InputHandlerManager>.Instance.GetDeadZoneValue();
				if (Singleton<InputHandlerManager>.Instance.GetAxisMoveVertical(localIndex) > deadZoneValue)
				{
					movingDirection.y = Mathf.Lerp(movingDirection.y, 1f, MOVE_LERP_SPEED);
					trueMovingDirection = new Vector2(trueMovingDirection.x, 1f);
				}
				else if (Singleton<InputHandlerManager>.Instance.GetAxisMoveVertical(localIndex) < 0f - deadZoneValue)
				{
					movingDirection.y = Mathf.Lerp(movingDirection.y, -1f, MOVE_LERP_SPEED);
					trueMovingDirection = new Vector2(trueMovingDirection.x, -1f);
				}
				else
				{
					movingDirection.y = Mathf.Lerp(movingDirection.y, 0f, MOVE_LERP_SPEED);
					trueMovingDirection = new Vector2(trueMovingDirection.x, 0f);
				}
				if (Singleton<InputHandlerManager>.Instance.GetAxisMoveHorizontal(localIndex) < 0f - deadZoneValue)
				{
					movingDirection.x = Mathf.Lerp(movingDirection.x, -1f, MOVE_LERP_SPEED);
					trueMovingDirection = new Vector2(-1f, trueMovingDirection.y);
				}
				else if (Singleton<InputHandlerManager>.Instance.GetAxisMoveHorizontal(localIndex) > deadZoneValue)
				{
					movingDirection.x = Mathf.Lerp(movingDirection.x, 1f, MOVE_LERP_SPEED);
					trueMovingDirection = new Vector2(1f, trueMovingDirection.y);
				}
				else
				{
					movingDirection.x = Mathf.Lerp(movingDirection.x, 0f, MOVE_LERP_SPEED);
					trueMovingDirection = new Vector2(0f, trueMovingDirection.y);
				}
				// Diagonal input would reach (1,1) with length 1.41; normalizing gives about
				// (0.71,0.71), so diagonals are not faster.
				if (movingDirection.magnitude > 1f)
				{
					movingDirection.Normalize();
				}
				bool wasInputMoving = inputMoving;
				// inputMoving follows the snapped direction, so it turns on the first step past
				// the dead zone even though movingDirection is still easing in.
				inputMoving = Mathf.Abs(trueMovingDirection.x) >= 0.1f || Mathf.Abs(trueMovingDirection.y) >= 0.1f;
				// A puff of dust or water marks the start of movement, except during a dodge roll.
				if (!wasInputMoving && inputMoving && !IsHelvetiRolling())
				{
					EmitDashEffect();
				}
			}
			// The Frozen friction is swapped in only over the default, so a running MoveFricSlow
			// value is left alone; leaving the raft restores the default.
			if (currentRaftType == RaftType.Frozen)
			{
				slippery = true;
				if (currentMoveFric == MOVE_FRIC_DEFAULT)
				{
					currentMoveFric = MOVE_FRIC_FROZEN;
				}
			}
			else if (currentRaftType != RaftType.Frozen && currentMoveFric == MOVE_FRIC_FROZEN)
			{
				currentMoveFric = MOVE_FRIC_DEFAULT;
			}
			// Rolls and slides keep driving velocity with no stick input, since their direction
			// comes from the ability.
			if (inputMoving || IsHelvetiRolling() || IsBetaSliding())
			{
				if (!moving)
				{
					// Clearing the last direction on a fresh start keeps a reversal from an old
					// stop from counting as a turn-around.
					lastMovingDirection = Vector2.zero;
					SetMoving(_moving: true);
				}
				float targetSpeed = 0f;
				if (livingState == LivingState.Ghost)
				{
					targetSpeed = characterContentObject.GhostSpeed;
				}
				else if (groundState == GroundState.Land)
				{
					// In the hub the ground speed is fixed at 8 whatever the character's stat.
					targetSpeed = ((!(HubManager.Instance != null)) ? characterContentObject.GroundSpeed : 8f);
				}
				else if (groundState == GroundState.Water)
				{
					targetSpeed = characterContentObject.SwimSpeed;
				}
				if (currentRaftType == RaftType.Buddy)
				{
					targetSpeed += 2f;
				}
				// A reversal means the snapped direction flipped exactly, such as (1,0) to (-1,0).
				// It briefly lowers friction and emits a dash effect.
				if (lastTrueMovingDirection == -trueMovingDirection && trueMovingDirection != Vector2.zero && !IsHelvetiRolling())
				{
					StartCoroutine(MoveFricSlow(slippery));
					EmitDashEffect();
				}
				lastMovingDirection = movingDirection;
				lastTrueMovingDirection = trueMovingDirection;
				accel = (slippery ? MOVE_ACCEL * MOVE_FROZEN_ACEEL_MODIFIER : MOVE_ACCEL);
				SetMovementSpeed(accel, targetSpeed, movingDirection);
			}
			else if (moving)
			{
				SetMoving(_moving: false);
			}
			else if (!moving)
			{
				accel = (slippery ? MOVE_DECEL * MOVE_FROZEN_ACEEL_MODIFIER : MOVE_DECEL);
				SetMovementSpeed(accel, 0f, lastMovingDirection);
			}
			SetMovingDirectionZ();
		}
		else
		{
			rb.velocity = Vector2.zero;
		}
		// Clamps position to the allowed box. With size (5,5), offset zero and top offset 0, x
		// stays in [-5,5] and y in [-5,5]; subclasses may raise the top edge.
		heightTopOffset = CheckForMovementHeightTopOffset();
		trans.position = new Vector3(Mathf.Clamp(trans.position.x, (0f - maxDistanceSize.x) + maxDistanceOffset.x, maxDistanceSize.x + maxDistanceOffset.x), Mathf.Clamp(trans.position.y, (0f - maxDistanceSize.y) + maxDistanceOffset.y, maxDistanceSize.y + maxDistanceOffset.y + heightTopOffset), trans.position.z);
	}

	protected void SetMovementSpeed(float _accel, float _speedMovingTo, Vector2 _direction)
	{
		// moveSpeed eases toward the target and then is multiplied by friction, so it settles
		// below the target. With accel 0.5, target 5 and friction 0.2, the first step gives 2.5 *
		// 0.2 = 0.5.
		moveSpeed = Mathf.Lerp(moveSpeed, _speedMovingTo, _accel);
		moveSpeed *= currentMoveFric;
		Vector2 velocityDirection;
		// A roll keeps its locked heading, and stick input only adds a steering term weighted by
		// moveSpeed; speed comes from ground speed times mutateAbilitySpeed.
		if (IsHelvetiRolling())
		{
			if (Mathf.Abs(_direction.x) >= 0.1f || Mathf.Abs(_direction.y) >= 0.1f)
			{
				currentSpeed = characterContentObject.GroundSpeed * mutateAbilitySpeed;
				velocityDirection = rollingDirection.normalized + _direction.normalized * moveSpeed;
			}
			else
			{
				currentSpeed = characterContentObject.GroundSpeed * mutateAbilitySpeed;
				velocityDirection = rollingDirection.normalized;
			}
		}
		else if (IsBetaSliding())
		{
			currentSpeed = characterContentObject.GroundSpeed * mutateAbilitySpeed;
			velocityDirection = _direction.normalized;
		}
		else if (GetActiveAbilityActive())
		{
			currentSpeed = moveSpeed * mutateAbilitySpeed;
			velocityDirection = _direction;
		}
		else
		{
			currentSpeed = moveSpeed;
			velocityDirection = _direction;
		}
		// Trinket and status multipliers stack multiplicatively before the cap, so heavy stacks
		// end up at SPEED_MAX.
		if (GetTrinketCount(TrinketType.LightningRod) > 0)
		{
			currentSpeed *= TrinketManager.EquationLinearUp(GetTrinketCount(TrinketType.LightningRod), 0.2f, _includeOne: true);
		}
		if (waterShoesActive)
		{
			currentSpeed *= TrinketManager.EquationLinearUp(GetTrinketCount(TrinketType.WaterShoes), 0.15f, _includeOne: true);
		}
		if (GetTrinketCount(TrinketType.MacroMush) > 0)
		{
			currentSpeed *= TrinketManager.EquationHyperbolicDown(GetTrinketCount(TrinketType.MacroMush), 0.25f, _includeOne: false);
		}
		if (lonelyBindleActive)
		{
			currentSpeed *= TrinketManager.EquationHyperbolicUp(GetTrinketCount(TrinketType.LoneBindle), 0.2f, true) + 0.25f;
		}
		currentSpeed *= GetStatusSlowSpeed();
		currentSpeed = Mathf.Min(currentSpeed, SPEED_MAX);
		Vector2 baseVelocity = currentSpeed * velocityDirection;
		// Knockback is added after the speed cap, so knockback can push the player faster than
		// SPEED_MAX.
		rb.velocity = (baseVelocity + GetKnockbackValue()) * MOVEMENT_MODIFER;
	}

	protected IEnumerator MoveFricSlow(bool _slippery)
	{
		if (_slippery)
		{
			currentMoveFric = MOVE_FRIC_FROZEN_TURN_AROUND;
		}
		else
		{
			currentMoveFric = MOVE_FRIC_TURN_AROUND;
		}
		yield return CoolFunctions.GetWait(0.125f);
		// Always restores the default, even on a Frozen raft; Movement then swaps the Frozen
		// friction back in on its next step.
		currentMoveFric = MOVE_FRIC_DEFAULT;
	}

	protected void SetMovingDirectionZ()
	{
		trueMovingAngle = CoolFunctions.GetAngleBetweenTwoPoints(Vector2.zero, trueMovingDirection);
		movingAngle = CoolFunctions.GetAngleBetweenTwoPoints(Vector2.zero, movingDirection);
	}

	protected void PlayerWindSpeedInWater()
	{
		float maxWindSpeed = WIND_SPEED_MAX;
		if (GetTrinketCount(TrinketType.DeadFish) > 0)
		{
			// DeadFish lowers the wind ceiling; the Min keeps the reduction from exceeding
			// WIND_SPEED_MAX, so the ceiling never goes below zero.
			maxWindSpeed -= Mathf.Min(WIND_SPEED_MAX, TrinketManager.EquationLinearUp(GetTrinketCount(TrinketType.DeadFish), 0.25f, _includeOne: false));
		}
		if (windSpeedInWater < maxWindSpeed)
		{
			windSpeedInWater += WIND_SPEED_ACCELERATION * Time.deltaTime;
		}
		else if (windSpeedInWater > maxWindSpeed)
		{
			windSpeedInWater = maxWindSpeed;
		}
		// Wind speed keeps building while GetAwesome is true, but the push itself is skipped.
		if (!GetAwesome())
		{
			MoveWithWind(windSpeedInWater);
		}
	}

	protected bool CheckIfMovingRight(Vector2 _direction)
	{
		// A direction with x of exactly zero counts as moving right.
		if (_direction.x < 0f)
		{
			return false;
		}
		return true;
	}

	[Command(requiresAuthority = false)]
	protected void CmdSetMovingDirections(float _movingAngle, float _trueMovingAngle)
	{
		movingAngle = _movingAngle;
		trueMovingAngle = _trueMovingAngle;
	}

	protected IEnumerator DelayLockMovement(bool _lockMovement, float _time)
	{
		yield return CoolFunctions.GetWait(_time);
		lockMovement = _lockMovement;
	}

	protected void Aim()
	{
		// Aim freezes without a camera, under an aim lock, while not actionable, or inside a
		// chest.
		if (!(mainCamera != null) || lockAimDirection || !IsActionable() || aniState == PlayerAniState.InChest)
		{
			return;
		}
		float aimLerp = 1f;
		float _newAngle;
		if (Singleton<InputHandlerManager>.Instance.GetKeyboardOrMouseActive(localIndex))
		{
			// Mouse players aim from the player's center at the mouse's world position and always
			// count as aiming.
			_newAngle = CoolFunctions.GetAngleBetweenTwoPoints(centerTransform.position, mainCamera.GetCamera().ScreenToWorldPoint(Input.mousePosition));
			inputAiming = true;
		}
		else
		{
			// Gamepad aim points along the aim stick; it counts as aiming only if either stick
			// axis passes the dead zone.
			_newAngle = CoolFunctions.GetAngleBetweenTwoPoints(centerTransform.position, centerTransform.position + Singleton<InputHandlerManager>.Instance.GetAxisAim(localIndex) * 5f);
			inputAiming = Mathf.Abs(Singleton<InputHandlerManager>.Instance.GetAxisAim(localIndex).x) >= Singleton<InputHandlerManager>.Instance.GetDeadZoneValue() || Mathf.Abs(Singleton<InputHandlerManager>.Instance.GetAxisAim(localIndex).y) >= Singleton<InputHandlerManager>.Instance.GetDeadZoneValue();
		}
		if (inputShooting && currentWeaponContentObject != null)
		{
			// While firing, the weapon's AimShootSlower replaces the instant turn with a partial
			// lerp per step.
			aimLerp = currentWeaponContentObject.AimShootSlower;
		}
		if (inputAiming)
		{
			SetFacingAngle(Mathf.LerpAngle(GetFacingAngle(), _newAngle, aimLerp));
		}
		else if (inputMoving)
		{
			SetFacingAngle(Mathf.LerpAngle(GetFacingAngle(), movingAngle, aimLerp));
		}
		SetFacingAngle(CoolFunctions.ClampAngle360(GetFacingAngle()));
		if (!lockFacingRight)
		{
			if (!GetFacingRight() && CheckIfAimingRight(GetFacingAngle()))
			{
				SetFacingRight(_right: true);
			}
			else if (GetFacingRight() && !CheckIfAimingRight(GetFacingAngle()))
			{
				SetFacingRight(_right: false);
			}
		}
	}

	protected bool CheckIfAimingRight(float _direction)
	{
		// Angles within 90 degrees of zero on either side face right, so 45 or 300 face right and
		// 180 faces left; exactly 90 or 270 counts as left.
		if (Mathf.Abs(_direction) < 90f || Mathf.Abs(_direction) > 270f)
		{
			return true;
		}
		return false;
	}

	protected void CameraLogic()
	{
		if (mainCamera != null)
		{
			Singleton<CursorManager>.Instance.GetCursor(localIndex).SetPlayerInputs(centerTransform.position, inputAiming);
			Singleton<FMODManager>.Instance.SetAudioListenerPosition(centerTransform.position);
			CameraChestLogic();
			// Midpoint between the player and the cursor, which gamepad players' camera follows.
			cursorHalfwayTrans.position = Vector2.Lerp(centerTransform.position, Singleton<CursorManager>.Instance.GetCursor(localIndex).GetPositionWorld(), 0.5f);
			if (localIndex == 0)
			{
				mainCamera.SetPlayerOneInMenu(inMenu);
			}
			mainCamera.SetHauntedLanternCount(GetTrinketCount(TrinketType.HauntedLantern));
		}
	}

	protected void SetupCamera()
	{
		// The hub camera takes priority over the game camera when both managers exist.
		if (HubManager.Instance != null)
		{
			mainCamera = HubManager.Instance.GetMainCamera();
		}
		else if (GameManager.Instance != null)
		{
			mainCamera = GameManager.Instance.GetMainCamera();
		}
		if (!(mainCamera != null))
		{
			return;
		}
		Singleton<CursorManager>.Instance.SetCamera(mainCamera.GetCamera());
		if (!GetIsOwned())
		{
			return;
		}
		Singleton<CursorManager>.Instance.GetCursor(localIndex).SetPlayerRef(this);
		// Mouse players' camera follows the player's center; gamepad players' camera follows the
		// halfway point toward the cursor.
		if (Singleton<InputHandlerManager>.Instance.GetKeyboardOrMouseActive(localIndex))
		{
			mainCamera.AddFocusPoint(centerTransform);
			if (localIndex == 0)
			{
				mainCamera.SetPlayerOneTrans(centerTransform);
			}
		}
		else
		{
			mainCamera.AddFocusPoint(cursorHalfwayTrans);
			if (localIndex == 0)
			{
				mainCamera.SetPlayerOneTrans(cursorHalfwayTrans);
			}
		}
	}

	protected void ShootLogic()
	{
		bool canShoot = false;
		if (currentWeaponContentObject != null)
		{
			if (livingState != LivingState.Dead && !CheckIfStunned())
			{
				// Cooldown and overheat keep ticking whenever the player is alive and unstunned,
				// even in Build mode.
				ShootCooldown();
				Overheat();
				// Firing needs Shoot mode, no overheat or ability block, no event ship or info
				// screen, a finished cooldown, and footing that allows shooting (land,
				// water-capable character, or ghost).
				if (commandState == CommandState.Shoot && !GetOverheated() && !AbilityBlocksCommands() && !GetOnEventShip() && !Singleton<MainManager>.Instance.GetCharacterInfoScreenEnabled() && IsActionable() && shootCooldown >= currentWeaponContentObject.ShootCooldown && (groundState == GroundState.Land || canShootOnWater || livingState == LivingState.Ghost))
				{
					canShoot = true;
					// With auto-charge on, a charge weapon keeps charging without input; otherwise
					// holding fire shoots or charges.
					if (inputShooting || (currentWeaponContentObject.ChargeShot && Singleton<OptionsManager>.Instance.GetAutoCharge()))
					{
						if (!currentWeaponContentObject.ChargeShot)
						{
							ShootAction();
						}
						else
						{
							HoldShootAction();
						}
					}
					// A charged shot fires on release once the charge is at least 0.1.
					if (inputShootingRelease && currentWeaponContentObject.ChargeShot && shootCharge >= 0.1f)
					{
						ShootAction();
					}
				}
			}
			// When firing becomes impossible, for example after swapping to Build, any charge of
			// 0.1 or more is released at once instead of being kept.
			if (!canShoot && currentWeaponContentObject.ChargeShot && shootCharge >= 0.1f)
			{
				ShootAction();
			}
		}
		weaponChargeBallTrans.localScale = Vector3.one * shootCharge;
	}

	protected void ShootAction()
	{
		shootCooldown = 0f;
		float facingAngle = GetFacingAngle();
		int bulletAmount = currentWeaponContentObject.BulletAmount;
		int totalBulletCount = bulletAmount;
		int backShotCount = 0;
		int trinketCount = GetTrinketCount(TrinketType.YVBlessing);
		int trinketCount2 = GetTrinketCount(TrinketType.RearViewMirror);
		if (trinketCount > 0)
		{
			// Extra bullets from YVBlessing. A single-bullet weapon gains one per trinket (1 with
			// 2 trinkets gives 3); multi-bullet weapons scale, so 5 bullets with 1 trinket gives
			// ceil(5 * 1.3) = 7.
			totalBulletCount = ((bulletAmount <= 1) ? (totalBulletCount + trinketCount) : Mathf.CeilToInt((float)bulletAmount * ((float)trinketCount + 0.3f)));
		}
		if (trinketCount2 > 0)
		{
			// RearViewMirror adds back shots. 5 bullets with 1 mirror gives ceil(2.5) = 3, added
			// on top of the forward count.
			backShotCount = ((bulletAmount <= 1) ? trinketCount2 : Mathf.CeilToInt((float)bulletAmount * ((float)trinketCount2 * 0.5f)));
		}
		totalBulletCount += backShotCount;
		if (mainCamera != null)
		{
			mainCamera.CameraShake(currentWeaponContentObject.ShakeAmount);
		}
		BulletPackage _bulletPackage = default(BulletPackage);
		_bulletPackage.BulletValues = new BulletValues[totalBulletCount];
		for (int i = 0; i < totalBulletCount; i++)
		{
			bool isBackShot = false;
			// Back shots are assigned to the first entries of the package until backShotCount runs
			// out.
			if (backShotCount > 0)
			{
				isBackShot = true;
				backShotCount--;
			}
			bool isCritical = false;
			if (Random.Range(0f, 1f) < CalculateCriticalChance())
			{
				isCritical = true;
			}
			float offshoot = currentWeaponContentObject.BulletOffshoot;
			if (trinketCount > 0)
			{
				// YVBlessing and back shots each widen the random angular spread.
				offshoot += (float)trinketCount * 1.5f + 1f;
			}
			if (isBackShot)
			{
				offshoot += (float)trinketCount2 * 3f + 2f;
			}
			// Back shots fly opposite the facing, at 80 percent speed and 66 percent damage.
			float angle = facingAngle + (float)(isBackShot ? 180 : 0) + Random.Range(0f - offshoot, offshoot);
			float speed = currentWeaponContentObject.BulletSpeed * ((!isBackShot) ? 1f : 0.8f) + Random.Range(0f - currentWeaponContentObject.BulletOffspeed, currentWeaponContentObject.BulletOffspeed);
			BulletValues bulletValues = CreateBulletValues(weaponShootPoint.position, CalculateBaseDamageDealt() * ((!isBackShot) ? 1f : 0.66f), speed, angle, shootCharge, isCritical);
			// Grenades also get a scattered landing point based on grenadeEndPoint, which
			// GrenadeLineRenderLogic updates while aiming; back shots scatter wider.
			if (currentWeaponContentObject.Weapon == WeaponType.GrenadeLauncher)
			{
				Vector2 grenadeTarget = grenadeEndPoint;
				float grenadeOffshoot = currentWeaponContentObject.BulletOffshoot;
				if (trinketCount > 0)
				{
					grenadeOffshoot += (float)trinketCount * 0.2f + 1f;
				}
				if (isBackShot)
				{
					grenadeTarget = -grenadeTarget;
					grenadeOffshoot += (float)trinketCount2 * 0.25f + 1.5f;
				}
				Vector2 offsetPos = grenadeTarget + new Vector2(Random.Range(0f - grenadeOffshoot, grenadeOffshoot), Random.Range(0f - grenadeOffshoot, grenadeOffshoot));
				bulletValues.OffsetPos = offsetPos;
			}
			_bulletPackage.BulletValues[i] = bulletValues;
		}
		if (currentWeaponContentObject.Weapon == WeaponType.GrenadeLauncher)
		{
			PlayerBulletShootGrenade(_bulletPackage);
		}
		else
		{
			PlayerBulletShoot(_bulletPackage);
		}
		PlayerWeaponShootAppearance(facingAngle);
		// Firing always empties the charge and hides the charge ball.
		shootCharge = 0f;
		weaponChargeBallTrans.localScale = Vector3.zero;
	}

	protected override void HoldShootAction()
	{
		// The activation sound restarts only while the charge is empty, at the start of charging,
		// and only on the owner.
		if (GetIsOwned() && shootCharge <= 0f && !currentWeaponContentObject.AudioActivate.IsEmpty())
		{
			currentWeaponContentObject.AudioActivate.StopInstance();
			currentWeaponContentObject.AudioActivate.PlayInstance();
		}
		base.HoldShootAction();
	}

	protected void ShootCooldown()
	{
		if (shootCooldown < currentWeaponContentObject.ShootCooldown)
		{
			if (Singleton<MainManager>.Instance.GetGameRoomStateIsGame())
			{
				// Overheat weapons recover faster as the meter rises. With a meter of 0.5 the
				// factor is 2, so a 0.5 s cooldown refills in 0.25 s before trinket rates.
				float overheatFactor = (currentWeaponContentObject.Overheat ? (1f + overheatMeter * 2f) : 1f);
				shootCooldown += GetShootRateTrinketValue() * overheatFactor * Time.deltaTime;
			}
			else
			{
				float overheatFactor = (currentWeaponContentObject.Overheat ? (1f + overheatMeter * 2f) : 1f);
				shootCooldown += overheatFactor * Time.deltaTime;
			}
		}
		bool meterAccessible = Singleton<MainManager>.Instance.GetGameRoomStateIsGame() && Singleton<MainManager>.Instance.CheckIfLocalSinglePlayer();
		bool isOverheated = false;
		// The displayed fill is cooldown progress, or the overheat meter for overheat weapons.
		float cooldownFill = shootCooldown / currentWeaponContentObject.ShootCooldown;
		if (currentWeaponContentObject.Overheat)
		{
			cooldownFill = overheatMeter / 1f;
			isOverheated = overheated;
		}
		// The HUD bar is used only in a game room with a single local player; the cursor bar is
		// always filled.
		if (meterAccessible)
		{
			GameManager.Instance.GetGameCanvas().FillShootCooldownBar(currentWeaponContentObject.Overheat, cooldownFill, isOverheated);
		}
		Singleton<CursorManager>.Instance.GetCursor(localIndex).FillShootCooldownBar(currentWeaponContentObject.Overheat, cooldownFill, isOverheated);
	}

	protected override float GetShootRateTrinketValue()
	{
		float shootRate = base.GetShootRateTrinketValue();
		// LoneBindle stacks on top of the base trinket fire rate.
		if (lonelyBindleActive)
		{
			shootRate *= TrinketManager.EquationHyperbolicUp(GetTrinketCount(TrinketType.LoneBindle), 0.2f, true) + 0.25f;
		}
		return shootRate;
	}

	protected void PlayerWeaponShootAppearance(float _angle)
	{
		// Non-server clients show the muzzle effect right away; the command then relays it through
		// the server.
		if (!isServer)
		{
			CallWeaponShootAppearance(_angle);
		}
		CmdWeaponShootAppearance(_angle);
	}

	protected void WeaponLineRendererLogic()
	{
		if (mainCamera != null && currentWeaponContentObject != null)
		{
			// The aim line shows only for a living player able to fire in Shoot mode; otherwise it
			// is hidden.
			if (livingState == LivingState.Normal && groundState != GroundState.Air && IsActionable() && (groundState == GroundState.Land || canShootOnWater) && commandState == CommandState.Shoot && !GetOverheated() && !AbilityBlocksCommands() && !GetOnEventShip() && !Singleton<MainManager>.Instance.GetCharacterInfoScreenEnabled())
			{
				if (currentWeaponContentObject.Weapon == WeaponType.GrenadeLauncher)
				{
					GrenadeLineRenderLogic();
				}
				else if (currentWeaponContentObject.Weapon == WeaponType.Sniper || Singleton<OptionsManager>.Instance.GetLaserPointer() != 0)
				{
					weaponLineRenderer.SetPosition(0, weaponShootPoint.position);
					weaponLineRenderer.SetPosition(1, weaponShootPoint.position + CoolFunctions.DegreeToVector3(GetFacingAngle()).normalized * 500f);
					ToggleWeaponLineRenderer(_on: true);
				}
			}
			else
			{
				ToggleWeaponLineRenderer(_on: false);
			}
		}
	}

	protected void GrenadeLineRenderLogic()
	{
		Vector2 cursorPos = Singleton<CursorManager>.Instance.GetCursor(localIndex).GetPositionWorld();
		// The maximum throw distance grows with WatchersSpyGlass.
		float maxDistance = currentWeaponContentObject.LimitMaxDistance + TrinketManager.EquationHyperbolicUp(GetTrinketCount(TrinketType.WatchersSpyGlass), 0.15f, false) * 10f;
		// SmartDistance is treated as a squared distance here, so its square root is the true
		// cursor distance.
		float cursorDistance = Mathf.Sqrt(CoolFunctions.SmartDistance(weaponShootPoint.position, cursorPos));
		float distance = Mathf.Clamp(cursorDistance, 0f, maxDistance);
		// The end point lies along the facing at the clamped distance. With a max of 6 and the
		// cursor 9 away, it sits 6 units out.
		grenadeEndPoint = weaponShootPoint.position + CoolFunctions.DegreeToVector3(GetFacingAngle()) * distance;
		weaponLineRenderer.SetPosition(0, weaponShootPoint.position);
		weaponLineRenderer.SetPosition(1, grenadeEndPoint);
		weaponLineEndPointTrans.position = grenadeEndPoint;
		// The ready flag is taken before the timer advances, so the end point shows only on the
		// frame after the wait has passed.
		bool endPointReady = grenadeEndPointRenderTime >= GRENADE_END_POINT_RENDER_WAIT_TIME;
		if (grenadeEndPointRenderTime < GRENADE_END_POINT_RENDER_WAIT_TIME)
		{
			grenadeEndPointRenderTime += Time.deltaTime;
		}
		if (endPointReady)
		{
			// Beyond the maximum, a second line runs to the cursor's full distance to show the
			// target is out of reach.
			if (CoolFunctions.SmartDistance(weaponShootPoint.position, cursorPos) > Mathf.Pow(maxDistance, 2f))
			{
				weaponLineRendererOutOfRange.enabled = true;
				weaponLineRendererOutOfRange.SetPosition(0, weaponShootPoint.position);
				weaponLineRendererOutOfRange.SetPosition(1, weaponShootPoint.position + CoolFunctions.DegreeToVector3(GetFacingAngle()).normalized * cursorDistance);
			}
			else
			{
				weaponLineRendererOutOfRange.enabled = false;
			}
			ToggleWeaponLineRenderer(_on: true);
		}
	}

	protected void BuildLogic()
	{
		BuildCooldown();
		// Releasing fire or ability forgets the last built cell, so the next press can build there
		// again.
		if (!inputShooting)
		{
			lastBuiltRaftIndex = -1;
		}
		if (!inputActiveAbility)
		{
			lastBuiltRaftUpgradeIndex = -1;
		}
		if (commandState != CommandState.Build || AbilityBlocksCommands() || CheckIfStunned() || Singleton<MainManager>.Instance.GetCharacterInfoScreenEnabled())
		{
			return;
		}
		int highlightedRaftIndex = Singleton<CursorManager>.Instance.GetCursor(localIndex).GetHighlightedRaftIndex();
		RaftType highlightedRaftState = Singleton<CursorManager>.Instance.GetCursor(localIndex).GetHighlightedRaftState();
		// Building also needs an actionable player, no pending build reply, at least one full raft
		// of charge, and a highlighted cell.
		if (!IsActionable() || CheckBuildHardWaitTime() || !(buildCooldown >= maxBuildCooldown) || highlightedRaftIndex == -1)
		{
			return;
		}
		// Holding fire over an empty cell builds an ordinary raft; as a ghost it builds a Ghost
		// raft instead.
		if (inputShooting && highlightedRaftState == RaftType.Null && highlightedRaftIndex != lastBuiltRaftIndex)
		{
			if (livingState == LivingState.Normal)
			{
				RaftType _raftState = GetPlayerDefaultRaft();
				SpecialRaftBuildType _specialRaftBuildType = SpecialRaftBuildType.Blank;
				// DeluxeWood gives a chance to turn the ordinary raft into the super raft type at
				// ordinary cost.
				if (TrinketManager.EquationHyperbolicUp(GetTrinketCount(TrinketType.DeluxeWood), 0.15f, false) > Random.Range(0f, 1f))
				{
					_raftState = superRaftContentObject.RaftType;
					_specialRaftBuildType = SpecialRaftBuildType.DeluxeWood;
				}
				BuildRaft(highlightedRaftIndex, _raftState, 1f, _specialRaftBuildType);
			}
			else if (livingState == LivingState.Ghost)
			{
				BuildRaft(highlightedRaftIndex, RaftType.Ghost, 1f);
			}
		}
		else
		{
			if (highlightedRaftIndex == lastBuiltRaftUpgradeIndex)
			{
				return;
			}
			RaftType _raftState2 = superRaftContentObject.RaftType;
			// Each QuanityWood trinket adds one raft of cost. A super raft costing 2 with one
			// trinket costs 3 rafts of charge; ghosts build the Default type instead.
			float superRaftCost = superRaftContentObject.RaftCost + (float)GetTrinketCount(TrinketType.QuanityWood);
			if (livingState == LivingState.Ghost)
			{
				_raftState2 = RaftType.Default;
			}
			// Upgrading an existing upgradable raft costs the super cost; with easy super build, a
			// fire press also triggers it.
			if ((inputActiveAbility || (inputShootingPress && Singleton<OptionsManager>.Instance.GetEasySuperBuild())) && RaftController.GetIfRaftIsUpgradable(highlightedRaftState, livingState == LivingState.Normal) && buildCooldown >= maxBuildCooldown * superRaftCost)
			{
				BuildRaft(highlightedRaftIndex, _raftState2, superRaftCost);
			}
			else if (inputActiveAbility && highlightedRaftState == RaftType.Null && buildCooldown >= maxBuildCooldown * (1f + superRaftCost))
			{
				BuildRaft(highlightedRaftIndex, _raftState2, 1f + superRaftCost);
			}
		}
	}

	protected virtual void BuildRaft(int _raftGridIndex, RaftType _raftState, float _raftCost, SpecialRaftBuildType _specialRaftBuildType = SpecialRaftBuildType.Blank)
	{
		// Blocks further builds until TRpcVerifyRaftBuilt or the fallback timer clears the wait.
		SetBuildHardWaitTime(_on: true);
		HammerSpriteBuild();
		if (hammerContentObject != null && ghostHammerContentObject != null)
		{
			if (livingState == LivingState.Ghost)
			{
				ghostHammerContentObject.HammerSound.PlayOneShot();
			}
			else if (hammerSprite != hammerContentObject.HammerSprite)
			{
				hammerContentObject.HammerSound.PlayOneShot();
			}
		}
		// The server decides whether the build succeeds, and charge is spent only when its
		// verification arrives.
		RaftManager.Instance.CmdBuildNewRaft(_raftState, _raftGridIndex, playerIndex, _raftCost, trans.position.x, _specialRaftBuildType);
		Singleton<CursorManager>.Instance.GetCursor(localIndex).SetHighlightedRaft(null);
	}

	[TargetRpc]
	public void TRpcVerifyRaftBuilt(bool _success, RaftType _raftState, float _raftCost)
	{
		if (_success)
		{
			// If the result can still be upgraded it came from a normal fire build, so that cell
			// is blocked for fire builds; otherwise it blocks repeat super builds.
			if (RaftController.GetIfRaftIsUpgradable(_raftState, livingState == LivingState.Normal) || _raftState == RaftType.Ghost)
			{
				lastBuiltRaftIndex = Singleton<CursorManager>.Instance.GetCursor(localIndex).GetHighlightedRaftIndex();
			}
			else
			{
				lastBuiltRaftUpgradeIndex = Singleton<CursorManager>.Instance.GetCursor(localIndex).GetHighlightedRaftIndex();
			}
			// Spends the cost only on success; a failed request just lifts the wait.
			buildCooldown -= maxBuildCooldown * _raftCost;
		}
		// Always lifts the wait, whether or not the build succeeded.
		SetBuildHardWaitTime(_on: false);
	}

	protected void BuildCooldown()
	{
		// Charge grows only while below the full stock, as a product of multipliers. Two players
		// in Build mode with no trinkets give 0.75 * 0.825 ≈ 0.62 per second, so a 2-second raft
		// takes about 3.2 s.
		if (buildCooldown < maxBuildCooldown * (float)raftsMax)
		{
			float baseRate = 1f;
			float workGlovesBonus = TrinketManager.EquationLinearUp(GetTrinketCount(TrinketType.WorkGloves), 0.2f, true);
			float magicGloveBonus = TrinketManager.EquationLinearUp(GetTrinketCount(TrinketType.MagicGlove), 0.3f, true);
			float dendrokinesisBonus = TrinketManager.EquationLinearUp(GetTrinketCount(TrinketType.Dendrokinesis), 0.25f, true);
			float quantityWoodBonus = TrinketManager.EquationLinearUp(GetTrinketCount(TrinketType.QuanityWood), 0.2f, true);
			float constructionBonus = ((currentRaftType == RaftType.Construction) ? 1.5f : 1f);
			float toolboxBonus = 1f;
			float awesomeBonus = (GetAwesome() ? AWESOME_BUILD_RATE : 1f);
			if (familyToolboxActive)
			{
				toolboxBonus = TrinketManager.EquationHyperbolicUp(GetTrinketCount(TrinketType.FamilyToolbox), 0.05f, true) + 1.25f;
			}
			// Ghosts build at 0.8 times one plus the squad's SpectralHammer count; in Shoot mode
			// the base rate stays 1.
			if (livingState == LivingState.Ghost)
			{
				baseRate = 0.8f * (float)(TrinketManager.Instance.GetTrinketSquadCount(TrinketType.SpectralHammer) + 1);
			}
			else if (commandState == CommandState.Build)
			{
				baseRate = 0.825f;
			}
			// Charge grows only in the hub or in a non-safe game biome.
			if (HubManager.Instance != null || (GameManager.Instance != null && !GameManager.Instance.IsSafeBiome()))
			{
				float raftBuildSpeedPlayerCountModifier = GetRaftBuildSpeedPlayerCountModifier(Singleton<MainManager>.Instance.GetPlayerCount());
				buildCooldown += raftBuildSpeedPlayerCountModifier * baseRate * workGlovesBonus * magicGloveBonus * dendrokinesisBonus * quantityWoodBonus * toolboxBonus * awesomeBonus * constructionBonus * Time.deltaTime;
			}
		}
		// Whole rafts available. A charge of 5 with a 2-second raft gives floor(2.5) = 2.
		raftsAvailable = Mathf.FloorToInt(buildCooldown / maxBuildCooldown);
		if (GameManager.Instance != null && Singleton<MainManager>.Instance.CheckIfLocalSinglePlayer())
		{
			GameManager.Instance.GetGameCanvas().FillBuildCooldownBar(GetIfRaftsAreMaxed() ? 1f : GetRaftFillToNextPercentage());
			GameManager.Instance.GetGameCanvas().UpdateRaftsAvailableText(raftsAvailable);
		}
		if (buildHardWaitTime)
		{
			if (buildHardWaitFallbackCooldown < BUILD_HARD_WAIT_FALLBACK_TIME)
			{
				buildHardWaitFallbackCooldown += Time.deltaTime;
			}
			else
			{
				SetBuildHardWaitTime(_on: false);
			}
		}
		// The cursor shows building as possible only with a full raft of charge in Build mode.
		Singleton<CursorManager>.Instance.GetCursor(localIndex).SetPlayerCanBuild(buildCooldown >= maxBuildCooldown && commandState == CommandState.Build);
	}

	protected void RevealRaftBorder()
	{
		RaftManager.Instance.RevealRaftBorder(trans.position);
	}

	protected void HammerSpriteBuild()
	{
		// Kills any running swing so rapid builds restart the hammer from rest.
		hammerSpriteTrans.DOKill();
		hammerSpriteTrans.localEulerAngles = Vector3.zero;
		// Swings 95 degrees toward the facing side, then tweens back to zero.
		hammerSpriteTrans.DOLocalRotate(new Vector3(0f, 0f, GetFacingRight() ? (-95) : 95), hammerBuildTime).SetEase(hammerBuildEase).OnComplete(delegate
		{
			hammerSpriteTrans.DOLocalRotate(Vector3.zero, hammerRiseTime).SetEase(hammerRiseEase);
		});
	}

	protected void UpdateRaftVariables()
	{
		if (characterContentObject != null)
		{
			// raftsMax = (stock + BigPockets + 50 if awesome) times (QuanityWood + 1). Stock 3,
			// one BigPockets and one QuanityWood gives (3 + 1) * 2 = 8.
			int awesomeRafts = (GetAwesome() ? 50 : 0);
			raftsMax = characterContentObject.RaftStock + GetTrinketCount(TrinketType.BigPockets) + awesomeRafts;
			maxBuildCooldown = characterContentObject.BuildCooldown;
			if (GetTrinketCount(TrinketType.QuanityWood) > 0)
			{
				raftsMax *= GetTrinketCount(TrinketType.QuanityWood) + 1;
			}
			// In a game, ghosts also multiply raftsMax by one plus the squad's SpectralHammer
			// count.
			if (livingState == LivingState.Ghost && Singleton<MainManager>.Instance.GetGameRoomStateIsGame() && TrinketManager.Instance.GetTrinketSquadCount(TrinketType.SpectralHammer) > 0)
			{
				raftsMax *= TrinketManager.Instance.GetTrinketSquadCount(TrinketType.SpectralHammer) + 1;
			}
		}
	}

	public bool GetPlayerInRaftGrid()
	{
		// Grid half-sizes use integer division. A width of 9 gives 4, so x must lie strictly
		// between -4.5 and 3.5; a height of 8 gives y strictly between -4 and 4.
		if (trans.position.x < (float)(RaftManager.Instance.GetGridWidth() / 2) - 0.5f && trans.position.x > (float)(-(RaftManager.Instance.GetGridWidth() / 2)) - 0.5f && trans.position.y < (float)(RaftManager.Instance.GetGridHeight() / 2) && trans.position.y > (float)(-(RaftManager.Instance.GetGridHeight() / 2)))
		{
			return true;
		}
		return false;
	}

	public float GetRaftFillToNextPercentage()
	{
		// Fraction toward the next raft. A charge of 5 with a 2-second raft gives 2.5 - 2 = 0.5.
		return buildCooldown / maxBuildCooldown - (float)raftsAvailable;
	}

	protected bool CheckBuildHardWaitTime()
	{
		return buildHardWaitTime;
	}

	protected override void CheckWeaponState()
	{
		base.CheckWeaponState();
		if (!(weaponContentObject != null) || !(ghostWeaponContentObject != null))
		{
			return;
		}
		// The weapon is hidden while dead, in the Dead pose, or airborne.
		if (livingState == LivingState.Dead || GetPlayerAniState() == PlayerAniState.Dead || groundState == GroundState.Air)
		{
			weaponSprite.enabled = false;
			return;
		}
		// Ghosts swap to the character's ghost weapon and tint it like the body at 0.6 alpha;
		// living players get the base weapon back.
		if (livingState == LivingState.Ghost)
		{
			if (currentWeaponContentObject != ghostWeaponContentObject)
			{
				SetupWeaponContent(ghostWeaponContentObject);
			}
			weaponSprite.color = new Color(sr.color.r, sr.color.g, sr.color.b, 0.6f);
			return;
		}
		if (currentWeaponContentObject != weaponContentObject)
		{
			SetupWeaponContent(weaponContentObject);
			weaponSprite.color = Color.white;
		}
	}

	protected void CheckHammerState()
	{
		// The hammer shows only in Build mode when no ability, event ship, info screen or chest is
		// in the way.
		if (commandState == CommandState.Build && !AbilityBlocksCommands() && !GetOnEventShip() && !Singleton<MainManager>.Instance.GetCharacterInfoScreenEnabled() && !usingChest)
		{
			Vector3 position = new Vector3(0f, HAMMER_DEFAULT_OFFSET, 0f) + GetItemOffset();
			hammerSprite.enabled = true;
			hammerObject.localPosition = position;
			// A quick OutBack tween keeps the hammer pointed along the facing angle.
			hammerObject.DOLocalRotate(new Vector3(0f, 0f, GetFacingAngle()), 0.05f).SetEase(Ease.OutBack);
			hammerObject.localScale = Vector3.one;
			hammerSprite.color = new Color(1f, 1f, 1f, 1f);
			if (currentWeaponContentObject != null)
			{
				if (GetFacingRight())
				{
					hammerSprite.flipY = false;
				}
				else
				{
					hammerSprite.flipY = true;
				}
			}
			float hammerBehindAngleMin = 25f;
			float hammerBehindAngleMax = (float)(180 - (int)hammerBehindAngleMin);
			// Facing angles between 25 and 155 degrees, roughly upward, draw the hammer behind the
			// body; 90 is behind and 200 is in front.
			if (GetFacingAngle() < hammerBehindAngleMin || GetFacingAngle() > hammerBehindAngleMax)
			{
				hammerSprite.sortingOrder = sr.sortingOrder + 1;
			}
			else
			{
				hammerSprite.sortingOrder = sr.sortingOrder - 1;
			}
		}
		else
		{
			hammerSprite.enabled = false;
		}
		// The sprite handling below runs only once both normal and ghost hammers are loaded.
		if (!(hammerContentObject != null) || !(ghostHammerContentObject != null))
		{
			return;
		}
		if (livingState == LivingState.Dead || GetPlayerAniState() == PlayerAniState.Dead || groundState == GroundState.Air)
		{
			hammerSprite.enabled = false;
			return;
		}
		if (livingState == LivingState.Ghost)
		{
			hammerSprite.sprite = ghostHammerContentObject.HammerSprite;
			hammerSprite.color = new Color(sr.color.r, sr.color.g, sr.color.b, 0.6f);
		}
		else if (hammerSprite != hammerContentObject.HammerSprite)
		{
			hammerSprite.sprite = hammerContentObject.HammerSprite;
			hammerSprite.color = Color.white;
		}
	}

	protected void ToggleCommandState()
	{
		// A swap needs no blocking ability, an actionable player, no event ship, no tutorial
		// restriction, and a swap press this frame.
		if (!AbilityBlocksCommands() && IsActionable() && !GetOnEventShip() && !TutorialRestrictCommandSwap() && Singleton<InputHandlerManager>.Instance.GetInputPressed_CommandSwap(localIndex))
		{
			if (commandState == CommandState.Build)
			{
				ChangeCommandState(CommandState.Shoot);
			}
			else if (commandState == CommandState.Shoot)
			{
				ChangeCommandState(CommandState.Build);
			}
		}
	}

	protected void ChangeCommandState(CommandState _command)
	{
		// Restarts the grenade end point delay so the line reappears only after the swap settles.
		grenadeEndPointRenderTime = 0f;
		SetCommandState(_command);
		if (_command == CommandState.Build)
		{
			Singleton<ContentManager>.Instance.PlayAudioSwapHammer();
		}
		else if (currentWeaponContentObject != null && livingState == LivingState.Normal)
		{
			currentWeaponContentObject.AudioSwap.PlayOneShot();
		}
	}

	protected override void GroundLogic()
	{
		// Ground and animation state are worked out only while grounded; airborne players just
		// idle.
		if (groundState != GroundState.Air && groundState != GroundState.NonExistant)
		{
			timeInCurrentGroundState += Time.deltaTime;
			// Stuns override everything except the Shark's underwater states.
			if (CheckIfStunned() && !IsChauncyEmerging() && !IsChauncyUnderwater())
			{
				SetAniState(PlayerAniState.Stunned);
				return;
			}
			// Inside a chest, the weapon and hammer are hidden and no other animation is chosen.
			if (aniState == PlayerAniState.InChest)
			{
				weaponSprite.enabled = false;
				hammerSprite.enabled = false;
				return;
			}
			// Branch order sets priority: slide, then Shark underwater, then land (from
			// raftChecker), and otherwise water.
			if (livingState == LivingState.Normal && IsBetaSliding() && !IsBetaHiFiving())
			{
				BetaSlideLogic();
			}
			else if (livingState == LivingState.Normal && (IsChauncyUnderwater() || IsChauncyEmerging()))
			{
				ChauncyUnderwaterLogic();
				BreathLogic();
			}
			else if (raftChecker.GetOnGround())
			{
				SetGroundState(GroundState.Land);
				if (livingState == LivingState.Normal)
				{
					BreathLogic();
					weaponSprite.enabled = true;
					if (!IsBetaHiFiving())
					{
						if (moving && !GetInMenu())
						{
							if (!Singleton<CutsceneManager>.Instance.GetInCutscene() || Singleton<CutsceneManager>.Instance.GetTutorialPlayerPath())
							{
								SetAniState(PlayerAniState.Run);
							}
							else
							{
								SetAniState(PlayerAniState.Idle);
							}
						}
						else
						{
							SetAniState(PlayerAniState.Idle);
						}
					}
					// A dodge roll overrides the run or idle pose chosen above.
					if (IsHelvetiRolling())
					{
						SetAniState(PlayerAniState.Roll);
					}
				}
			}
			else
			{
				SetGroundState(GroundState.Water);
				if (livingState == LivingState.Normal)
				{
					BreathLogic();
					SetAniState(PlayerAniState.Swim);
					weaponSprite.enabled = canShootOnWater;
					if (IsHelvetiRolling())
					{
						SetAniState(PlayerAniState.Roll);
					}
				}
			}
			// The Robot's angry pose and the ghost poses are applied last, overriding earlier
			// choices.
			if (IsRobotoAngry())
			{
				SetAniState(PlayerAniState.Angry);
			}
			if (livingState == LivingState.Ghost)
			{
				weaponSprite.enabled = GetCommandState() == CommandState.Shoot;
				if (moving)
				{
					SetAniState(PlayerAniState.GhostRun);
				}
				else
				{
					SetAniState(PlayerAniState.GhostIdle);
				}
			}
		}
		else if (groundState == GroundState.Air)
		{
			SetAniState(PlayerAniState.Idle);
		}
	}

	protected void BetaSlideLogic()
	{
		SetAniState(PlayerAniState.Slide, 0f, _overrideLock: true);
		weaponSprite.enabled = false;
		// A hi-five needs the owner in a Regular slide over a Buddy raft that is not the ignored
		// raft, and that raft must not be in its Action phase.
		if (!GetIsOwned() || activeAbilityState != ActiveAbilityState.Regular || !(raftChecker.GetCurrentRaft() != null) || !(raftChecker.GetIgnoredRaft() != raftChecker.GetCurrentRaft()) || raftChecker.GetCurrentRaftType() != RaftType.Buddy || RaftManager.Instance.GetRaftPhase(raftChecker.GetCurrentRaft().GetGridIndex()) == RaftPhase.Action)
		{
			return;
		}
		// Refills the ability cooldown so another slide can follow the hi-five at once.
		activeAbilityCooldown = characterContentObject.ActiveAbilityCooldown;
		StartCoroutine(BetaHiFive(raftChecker.GetCurrentRaft().GetTransform().position));
		raftChecker.GetCurrentRaft().CallBetaHiFive();
	}

	protected void ChauncyUnderwaterLogic()
	{
		SetGroundState(GroundState.Water);
		// Touching land while submerged pushes the Shark back opposite its movement.
		if (raftChecker.GetOnGround())
		{
			SetKnockback(-movingDirection, 0.75f);
		}
		// The underwater pose starts only once the sprite has shrunk to half size or less.
		if (IsChauncyUnderwater() && srTrans.localScale.x <= 0.5f)
		{
			SetAniState(PlayerAniState.Underwater);
		}
	}

	protected void NonExistantLogic()
	{
		sr.enabled = groundState != GroundState.NonExistant;
	}

	protected void ApperanceLogic()
	{
		if (characterContentObject != null && skinContentObject != null)
		{
			playerAnimator.SetAniState(aniState);
		}
		// The power-slide effect follows the Advanced slide state every frame.
		betaPowerSlideEffect.SetActive(IsBetaPowerSliding());
		if (IsBetaSliding())
		{
			BetaSlideApperance();
		}
		else if (IsHelvetiRolling())
		{
			if (GetFacingRight())
			{
				sr.flipX = false;
				centerTransform.localEulerAngles -= new Vector3(0f, 0f, Time.deltaTime * 1000f);
			}
			else
			{
				sr.flipX = true;
				centerTransform.localEulerAngles += new Vector3(0f, 0f, Time.deltaTime * 1000f);
			}
			sr.flipY = false;
			srTrans.localEulerAngles = Vector3.zero;
		}
		else
		{
			if (GetFacingRight())
			{
				sr.flipX = false;
			}
			else
			{
				sr.flipX = true;
			}
			sr.flipY = false;
			srTrans.localEulerAngles = Vector3.zero;
			// The body rotation is reset only off the air, so airborne rotation from elsewhere is
			// kept.
			if (groundState != GroundState.Air)
			{
				centerTransform.localEulerAngles = Vector3.zero;
			}
			hurtbox.transform.localEulerAngles = Vector3.zero;
			hurtbox.transform.localScale = Vector3.one;
			playerBodyAttack.SetAngle(0f);
		}
		ChauncyApperanceLogic();
		srTrans.localScale = new Vector3(spriteSize, spriteSize, 1f);
		// Ghosts keep their tint at 0.6 alpha, underwater Sharks use the shadow color, and
		// everyone else is drawn white.
		if (livingState == LivingState.Ghost)
		{
			sr.color = new Color(sr.color.r, sr.color.g, sr.color.b, 0.6f);
		}
		else if (aniState == PlayerAniState.Underwater)
		{
			sr.color = GetDefaultShadowColor();
		}
		else
		{
			sr.color = Color.white;
		}
	}

	protected IEnumerator LockAniState(float _time)
	{
		SetLockAniState(true);
		yield return CoolFunctions.GetWait(_time);
		SetLockAniState(false);
	}

	protected void ChauncyApperanceLogic()
	{
		if (characterContentObject != null)
		{
			// The fast-swim streak shows only for a swimming, moving Shark, rotated to the
			// movement angle.
			fastSwimEffect.Toggle(characterContentObject.Character == CharacterType.Shark && aniState == PlayerAniState.Swim && moving);
			fastSwimEffect.GetTransform().localEulerAngles = new Vector3(0f, 0f, movingAngle + 270f);
		}
		// Sinking shrinks the sprite toward zero at 4 times the frame time per frame. At 60 fps
		// each frame keeps about 93 percent, so it passes half size in about ten frames.
		if (IsChauncyUnderwater() && aniState == PlayerAniState.Swim)
		{
			spriteSize = Mathf.Lerp(spriteSize, 0f, 4f * Time.deltaTime);
			chauncyWaterFoam.sprite = characterContentObject.SpecialImage1;
			chauncyWaterFoam.enabled = true;
		}
		else if (IsChauncyEmerging())
		{
			// While emerging, the sprite grows toward 1 at rate 12 and shrinks toward any other
			// target at rate 6; the body attack scales with it.
			if (spriteSizeGoTo == 1f)
			{
				spriteSize = Mathf.Lerp(spriteSize, spriteSizeGoTo, 12f * Time.deltaTime);
			}
			else
			{
				spriteSize = Mathf.Lerp(spriteSize, spriteSizeGoTo, 6f * Time.deltaTime);
			}
			playerBodyAttack.transform.localScale = new Vector3(spriteSize, spriteSize, 1f);
			chauncyWaterFoam.sprite = characterContentObject.SpecialImage2;
			chauncyWaterFoam.enabled = true;
		}
		else
		{
			// Outside a Shark ability both sizes snap back to 1.
			spriteSize = 1f;
			spriteSizeGoTo = 1f;
			chauncyWaterFoam.enabled = false;
		}
		if (characterContentObject.Character == CharacterType.Shark)
		{
			bool inSafeBiome = GameManager.Instance != null && GameManager.Instance.IsSafeBiome();
			bubbleHelmetAni.SetOffset(GetItemOffset());
			bubbleHelmetAni.SetScale(skinContentObject.CharacterItemScaleSize);
			if (bubbleHelmetAni.IsShowingBubble())
			{
				// The helmet is removed in water, when not alive, when dead or in a chest, and
				// pops once the water reserve runs out outside safe biomes.
				if (groundState == GroundState.Water || livingState != LivingState.Normal || GetPlayerAniState() == PlayerAniState.Dead || GetPlayerAniState() == PlayerAniState.InChest)
				{
					bubbleHelmetAni.Toggle(_on: false);
				}
				else if (GetChauncyWaterReserveOver() && !inSafeBiome)
				{
					bubbleHelmetAni.PopBubble();
				}
			}
			else if (groundState == GroundState.Land && livingState == LivingState.Normal && GetPlayerAniState() != PlayerAniState.Dead && GetPlayerAniState() != PlayerAniState.InChest && (!GetChauncyWaterReserveOver() || inSafeBiome))
			{
				bubbleHelmetAni.SpawnBubble();
			}
		}
		else if (bubbleHelmetAni.IsShowingBubble())
		{
			bubbleHelmetAni.Toggle(_on: false);
		}
	}

	protected void BetaSlideApperance()
	{
		sr.flipX = false;
		// A slide rotates the sprite and hurtbox to the movement angle and flips vertically when
		// facing left, so the art stays upright.
		srTrans.localEulerAngles = new Vector3(0f, 0f, movingAngle);
		hurtbox.transform.localEulerAngles = new Vector3(0f, 0f, movingAngle);
		if (GetFacingRight())
		{
			sr.flipY = false;
			playerBodyAttack.transform.localScale = Vector3.one;
			if (IsBetaPowerSliding())
			{
				betaPowerSlideEffect.transform.localPosition = new Vector3(0f, 0.25f, 0f);
			}
		}
		else
		{
			sr.flipY = true;
			playerBodyAttack.transform.localScale = new Vector3(1f, -1f, 1f);
			if (IsBetaPowerSliding())
			{
				betaPowerSlideEffect.transform.localPosition = new Vector3(0f, -0.25f, 0f);
			}
		}
		hurtbox.transform.localScale = playerBodyAttack.transform.localScale;
		playerBodyAttack.SetAngle(movingAngle);
	}

	private void EmitDashEffect()
	{
		if (livingState == LivingState.Normal)
		{
			if (groundState == GroundState.Land)
			{
				dashEffect.SetParticleSystemMaterial(groundDashMaterial);
			}
			else
			{
				dashEffect.SetParticleSystemMaterial(waterDashMaterial);
			}
			// The puff is emitted behind the player: at -0.75 x with angle 0 when moving right,
			// mirrored otherwise.
			if (CheckIfMovingRight(movingDirection))
			{
				dashEffect.EmitParticle(1, 0f, new Vector2(-0.75f, 0f));
			}
			else
			{
				dashEffect.EmitParticle(1, Mathf.PI, new Vector2(0.75f, 0f));
			}
		}
	}

	protected IEnumerator ChauncyWaterEffects()
	{
		// Every 0.2 s it emits two water circles and one bubble check, for as long as the
		// character stays the Shark.
		while (characterContentObject.Character == CharacterType.Shark)
		{
			yield return CoolFunctions.GetWait(0.1f);
			EmitWaterCircleEffect();
			yield return CoolFunctions.GetWait(0.1f);
			EmitWaterCircleEffect();
			EmitBubbleEffect();
		}
	}

	protected void EmitWaterCircleEffect()
	{
		if (livingState == LivingState.Normal && groundState == GroundState.Water && moving)
		{
			waterCircleEffect.Emit(1);
		}
	}

	protected void EmitBubbleEffect()
	{
		if (livingState == LivingState.Normal && IsChauncyUnderwater())
		{
			// characterParticleSystem1 exists only when the character defines a particle prefab.
			characterParticleSystem1.Emit(1);
		}
	}

	protected void ActiveAbility()
	{
		// The cooldown advances every frame in either mode; the ability itself needs Shoot mode
		// and a fresh press.
		float cooldown = ActiveAbilityCooldown();
		Singleton<CursorManager>.Instance.GetCursor(localIndex).SetPlayerActiveAbilityCooldown(cooldown);
		if (commandState == CommandState.Shoot && inputActiveAbilityPress && IsActionable() && !Singleton<MainManager>.Instance.GetCharacterInfoScreenEnabled())
		{
			CharacterActiveAbility();
		}
	}

	protected virtual void CharacterActiveAbility()
	{
		// Only living players with a full cooldown can start an ability.
		if (livingState != LivingState.Normal || !(activeAbilityCooldown >= characterContentObject.ActiveAbilityCooldown))
		{
			return;
		}
		switch (characterContentObject.Character)
		{
		case CharacterType.Human:
			if (groundState == GroundState.Land)
			{
				activeAbilityCoroutine = StartCoroutine(HelvetiDodgeRoll());
			}
			break;
		// The Shark submerges from water; pressing again while under surfaces early, stopping the
		// timed submerge first.
		case CharacterType.Shark:
			if (groundState != GroundState.Water)
			{
				break;
			}
			if (!GetActiveAbilityActive())
			{
				activeAbilityCoroutine = StartCoroutine(ChauncySubmerge());
			}
			else if (IsChauncyUnderwater())
			{
				StopActiveAbilityCoroutine();
				activeAbilityCoroutine = StartCoroutine(ChauncyEmerge());
			}
			break;
		case CharacterType.Robot:
			activeAbilityCoroutine = StartCoroutine(RobotoDischarge());
			break;
		case CharacterType.Penguin:
			activeAbilityCoroutine = StartCoroutine(BetaSlide());
			break;
		}
	}

	protected void StopActiveAbilityCoroutine()
	{
		// Stops only the most recently started ability coroutine.
		if (activeAbilityCoroutine != null)
		{
			StopCoroutine(activeAbilityCoroutine);
		}
	}

	protected float ActiveAbilityCooldown()
	{
		// Cooldown advances until full: the character's value alive, or a fixed 2 s as a ghost.
		// SoakedStopwatch speeds it up only while alive.
		if ((GetLivingState() == LivingState.Normal && activeAbilityCooldown < characterContentObject.ActiveAbilityCooldown) || (GetLivingState() == LivingState.Ghost && activeAbilityCooldown < 2f))
		{
			float cooldownRate = 1f;
			if (GetLivingState() == LivingState.Normal && GetTrinketCount(TrinketType.SoakedStopwatch) > 0)
			{
				cooldownRate = TrinketManager.EquationLinearUp(GetTrinketCount(TrinketType.SoakedStopwatch), 0.3f, true) + 0.25f;
			}
			activeAbilityCooldown += Time.deltaTime * cooldownRate;
		}
		if (livingState == LivingState.Ghost)
		{
			return activeAbilityCooldown / 2f;
		}
		// Returns the fill ratio; an 8 s cooldown with 4 s elapsed gives 0.5.
		return activeAbilityCooldown / characterContentObject.ActiveAbilityCooldown;
	}

	protected void CallTogglePlayerBodyAttack(ActiveAbilityState _state)
	{
		// Assigning the synced field lets the hook apply the state on other instances, while the
		// direct call applies it here at once.
		playerBodyAttackActive = _state;
		TogglePlayerBodyAttack(_state);
	}

	protected void OnTogglePlayerBodyAttackActive(ActiveAbilityState _oldValue, ActiveAbilityState _newValue)
	{
		TogglePlayerBodyAttack(_newValue);
	}

	protected void TogglePlayerBodyAttack(ActiveAbilityState _state)
	{
		if (_state == ActiveAbilityState.Regular)
		{
			playerBodyAttack.SetWeaponContent(characterContentObject.SpecialWeaponContent1);
		}
		else if (_state == ActiveAbilityState.Advanced)
		{
			playerBodyAttack.SetWeaponContent(characterContentObject.SpecialWeaponContent2);
		}
		// The attack index combines player index and use count; callers increment
		// abilityMoveUsedCount first so each use gets a fresh index.
		int abilityIndex = CoolFunctions.GetAbilityIndex(playerIndex, abilityMoveUsedCount);
		playerBodyAttack.ActivatePlayerActive(_state != ActiveAbilityState.Off, abilityIndex);
	}

	protected bool AbilityBlocksCommands()
	{
		if (IsBetaSliding() || IsChauncyUnderwater() || IsChauncyEmerging())
		{
			return true;
		}
		return false;
	}

	protected IEnumerator HelvetiDodgeRoll()
	{
		abilityMoveUsedCount = abilityMoveUsedCount + 1;
		activeAbilityCooldown = 0f;
		bool facingRight;
		// The roll follows the movement direction if moving, otherwise the aim direction, and the
		// facing is locked to match.
		if (inputMoving)
		{
			facingRight = CheckIfMovingRight(movingDirection);
			rollingDirection = movingDirection;
		}
		else
		{
			facingRight = CheckIfAimingRight(GetFacingAngle());
			rollingDirection = CoolFunctions.DegreeToVector2(GetFacingAngle());
		}
		characterContentObject.AudioSpecial1.PlayOneShot();
		SetFacingRight(facingRight);
		mutateAbilitySpeed = 0.033f;
		SetActiveAbilityState(ActiveAbilityState.Regular);
		lockFacingRight = true;
		SetInvulnerability(_on: true, EnemyType.Blank);
		// The roll lasts 0.5 s with invulnerability.
		yield return CoolFunctions.GetWait(0.5f);
		EndHelvetiDodgeRoll();
	}

	protected virtual void EndHelvetiDodgeRoll()
	{
		// The check keeps an ended or replaced ability from being ended twice.
		if (GetActiveAbilityActive())
		{
			lockFacingRight = false;
			StopActiveAbilityCoroutine();
			if (GetIsOwned())
			{
				SetActiveAbilityState(ActiveAbilityState.Off);
			}
			// Each finished roll refunds 1/8 of build charge outside safe biomes.
			if (GameManager.Instance != null && !GameManager.Instance.IsSafeBiome())
			{
				buildCooldown += 1f / 8f;
			}
			SetInvulnerability(_on: false, EnemyType.Blank);
		}
	}

	public bool IsHelvetiRolling()
	{
		if (characterContentObject == null)
		{
			return false;
		}
		return characterContentObject.Character == CharacterType.Human && GetActiveAbilityActive();
	}

	protected IEnumerator ChauncySubmerge()
	{
		SetActiveAbilityState(ActiveAbilityState.Regular);
		SetInvulnerability(_on: true, EnemyType.Shark);
		mutateAbilitySpeed = 0.9f;
		CmdChauncyBubbleSplash(1);
		// Stays under for 4 s unless the player surfaces early; the state stays Regular the whole
		// time.
		yield return CoolFunctions.GetWait(4f);
		StartCoroutine(ChauncyEmerge());
	}

	protected IEnumerator ChauncyEmerge()
	{
		// Emerging does nothing if the ability has already ended.
		if (GetActiveAbilityActive())
		{
			abilityMoveUsedCount = abilityMoveUsedCount + 1;
			mutateAbilitySpeed = 0.25f;
			SetAniState(PlayerAniState.Emerge);
			// The sprite pops from 0 toward 1 while the body attack is live for 0.45 s, then heads
			// back toward 0 until the ability ends and the size resets to 1.
			SetSpriteSize(0f, 1f);
			CallTogglePlayerBodyAttack(ActiveAbilityState.Regular);
			CmdChauncyBubbleSplash(2);
			yield return CoolFunctions.GetWait(0.45f);
			SetSpriteSize(-1f, 0f);
			yield return CoolFunctions.GetWait(0.05f);
			SetAniState(PlayerAniState.Swim);
			CallTogglePlayerBodyAttack(ActiveAbilityState.Off);
			activeAbilityCooldown = 0f;
			StopActiveAbilityCoroutine();
			SetActiveAbilityState(ActiveAbilityState.Off);
			SetInvulnerability(_on: false, EnemyType.Blank);
			mutateAbilitySpeed = 1f;
			// Cooldown, speed and invulnerability reset, then 0.25 s of i-frames follow surfacing.
			GrantIFrames(0.25f);
		}
	}

	protected bool IsChauncyUnderwater()
	{
		if (characterContentObject == null)
		{
			return false;
		}
		// The Emerge pose alone separates being underwater from surfacing while the ability is
		// active.
		return characterContentObject.Character == CharacterType.Shark && GetActiveAbilityActive() && aniState != PlayerAniState.Emerge;
	}

	protected bool IsChauncyEmerging()
	{
		if (characterContentObject == null)
		{
			return false;
		}
		return characterContentObject.Character == CharacterType.Shark && GetActiveAbilityActive() && aniState == PlayerAniState.Emerge;
	}

	[Command(requiresAuthority = false)]
	protected void CmdChauncyBubbleSplash(int _num)
	{
		RpcChauncyBubbleSplash(_num);
	}

	[ClientRpc]
	protected void RpcChauncyBubbleSplash(int _num)
	{
		if (!(characterParticleSystem1 != null))
		{
			return;
		}
		characterParticleSystem1.Emit(20);
		// 1 plays the submerge sound; 2 plays both emerge sounds.
		if (_num == 1)
		{
			characterContentObject.AudioSpecial1.PlaySpacialInstance(centerTransform);
		}
		else if (_num == 2)
		{
			characterContentObject.AudioSpecial2.PlaySpacialInstance(centerTransform);
			characterContentObject.AudioSpecial3.PlaySpacialInstance(centerTransform);
		}
	}

	protected IEnumerator RobotoDischarge()
	{
		abilityMoveUsedCount = abilityMoveUsedCount + 1;
		// The index is computed once so the on and off commands name the same attack.
		int abilityIndex = CoolFunctions.GetAbilityIndex(playerIndex, abilityMoveUsedCount);
		activeAbilityCooldown = 0f;
		mutateAbilitySpeed = 0.35f;
		SetActiveAbilityState(ActiveAbilityState.Regular);
		CmdRobotoDischarge(_on: true, abilityIndex);
		// Each discharge costs 2 breath and lasts 1 s.
		AddSubBreath(-2f);
		yield return CoolFunctions.GetWait(1f);
		StopActiveAbilityCoroutine();
		SetActiveAbilityState(ActiveAbilityState.Off);
		CmdRobotoDischarge(_on: false, abilityIndex);
	}

	[Command(requiresAuthority = false)]
	protected void CmdRobotoDischarge(bool _on, int _attackIndex)
	{
		RpcRobotoDischarge(_on, _attackIndex);
	}

	[ClientRpc]
	protected void RpcRobotoDischarge(bool _on, int _attackIndex)
	{
		if (_on)
		{
			// Damage is the explosion weapon's bullet damage scaled by this player's base damage
			// multiplier.
			robotoElectricExplosion.SetDamage(robotoElectricExplosion.GetWeaponContent().BulletDamage * CalculateBaseDamageDealt());
			characterContentObject.AudioSpecial1.PlaySpacialInstance(centerTransform);
		}
		robotoElectricExplosion.SetAttackIndex(_attackIndex);
		robotoElectricExplosion.gameObject.SetActive(_on);
		// Other players' explosions use the ally bullet transparency option; your own is opaque.
		if (!GetIsOwned())
		{
			robotoElectricExplosion.GetSpriteRenderer().color = new Color(1f, 1f, 1f, Singleton<OptionsManager>.Instance.GetAllyBulletTransparency());
		}
		else
		{
			robotoElectricExplosion.GetSpriteRenderer().color = Color.white;
		}
	}

	public bool IsRobotoAngry()
	{
		if (characterContentObject == null)
		{
			return false;
		}
		return characterContentObject.Character == CharacterType.Robot && GetActiveAbilityActive();
	}

	protected IEnumerator BetaSlide()
	{
		abilityMoveUsedCount = abilityMoveUsedCount + 1;
		ActiveAbilityState activeAbilityState;
		// On a Buddy raft or during a hi-five, on land and not already power sliding, it becomes
		// an Advanced power slide without using the cooldown; otherwise a Regular slide ignores
		// the current Buddy raft and resets the cooldown.
		if ((currentRaftType == RaftType.Buddy || GetPlayerAniState() == PlayerAniState.HiFive) && GetGroundState() == GroundState.Land && this.activeAbilityState != ActiveAbilityState.Advanced)
		{
			activeAbilityState = ActiveAbilityState.Advanced;
			mutateAbilitySpeed = 0.5f;
		}
		else
		{
			activeAbilityState = ActiveAbilityState.Regular;
			raftChecker.SetLockOnRaftStates(_on: true, _ignoreCurrentRaft: true, RaftType.Buddy);
			activeAbilityCooldown = 0f;
			mutateAbilitySpeed = 0.25f;
		}
		SetActiveAbilityState(activeAbilityState);
		bool facingRight = CheckIfAimingRight(GetFacingAngle());
		// The slide heads along the aim direction, with move direction and facing locked for its
		// duration.
		movingDirection = CoolFunctions.DegreeToVector2(GetFacingAngle());
		SetInvulnerability(_on: true);
		SetFacingRight(facingRight);
		SetLockMoveDirection(_on: true, _stopMovement: false);
		lockFacingRight = true;
		CallTogglePlayerBodyAttack(activeAbilityState);
		characterContentObject.AudioSpecial1.PlayOneShot();
		yield return CoolFunctions.GetWait(0.75f);
		// After 0.75 s it ends only if the state is unchanged, so a slide replaced in the meantime
		// is left alone.
		if (this.activeAbilityState == activeAbilityState)
		{
			EndBetaSlide();
		}
	}

	public void EndBetaSlide()
	{
		if (GetActiveAbilityActive())
		{
			if (activeAbilityState == ActiveAbilityState.Advanced)
			{
				// Power slides end with 0.33 s of i-frames.
				GrantIFrames(0.33f);
			}
			raftChecker.SetLockOnRaftStates(_on: false, _ignoreCurrentRaft: false, RaftType.Null);
			SetLockMoveDirection(_on: false, _stopMovement: false);
			lockAimDirection = false;
			lockFacingRight = false;
			CallTogglePlayerBodyAttack(ActiveAbilityState.Off);
			StopActiveAbilityCoroutine();
			SetActiveAbilityState(ActiveAbilityState.Off);
			SetInvulnerability(_on: false);
		}
	}

	protected IEnumerator BetaHiFive(Vector2 _pos)
	{
		// A hi-five ends the Regular slide, spawns a hit spark and grants 0.33 s of i-frames, then
		// returns to idle unless another pose took over.
		if (activeAbilityState == ActiveAbilityState.Regular)
		{
			SetAniState(PlayerAniState.HiFive);
			EndBetaSlide();
			CmdSpawnBetaHiFiveHitSpark(_pos);
			characterContentObject.AudioSpecial2.PlayOneShot();
			float time = 0.33f;
			GrantIFrames(time);
			yield return CoolFunctions.GetWait(time);
			if (IsBetaHiFiving())
			{
				SetAniState(PlayerAniState.Idle);
			}
		}
	}

	[Command(requiresAuthority = false)]
	protected void CmdSpawnBetaHiFiveHitSpark(Vector2 _pos)
	{
		RpcSpawnBetaHiFiveHitSpark(_pos);
	}

	[ClientRpc]
	protected void RpcSpawnBetaHiFiveHitSpark(Vector2 _pos)
	{
		// Every client increments the count so all compute the same attack index.
		abilityMoveUsedCount = abilityMoveUsedCount + 1;
		int abilityIndex = CoolFunctions.GetAbilityIndex(playerIndex, abilityMoveUsedCount);
		PlayerAttackController hiFiveHitSpark = PoolManager.Instance.GetBetaHiFiveHitSpark().Spawn(_pos).GetComponent<PlayerAttackController>();
		PlayerAttackActivationValues _activationValues = new PlayerAttackActivationValues(isServer, GetIsOwned(), _playAudio: true, GetPlayerIndex(), abilityIndex);
		hiFiveHitSpark.SetCircleCollider(_on: true);
		// The spark's collider hits only for its first 0.3 s.
		hiFiveHitSpark.CallDelaySetCircleCollider(_on: false, 0.3f);
		hiFiveHitSpark.GetComponent<GeneralAnimatorController>().ResetFrame();
		hiFiveHitSpark.Activate(_activationValues);
	}

	public bool IsBetaSliding()
	{
		if (characterContentObject == null)
		{
			return false;
		}
		return characterContentObject.Character == CharacterType.Penguin && GetActiveAbilityActive();
	}

	public bool IsBetaPowerSliding()
	{
		if (characterContentObject == null)
		{
			return false;
		}
		return characterContentObject.Character == CharacterType.Penguin && activeAbilityState == ActiveAbilityState.Advanced;
	}

	public bool IsBetaHiFiving()
	{
		if (characterContentObject == null)
		{
			return false;
		}
		return characterContentObject.Character == CharacterType.Penguin && aniState == PlayerAniState.HiFive;
	}

	protected void ShowUsernameText()
	{
		if (GetIsOwned())
		{
			usernameText.enabled = Singleton<OptionsManager>.Instance.GetShowHoverTextPlayerUsername();
		}
		else
		{
			usernameText.enabled = Singleton<OptionsManager>.Instance.GetShowHoverTextAllyUsernames();
		}
	}

	public void MenuLogic()
	{
		// Counts as in a menu only for the owner, in a chest, a menu, the pause screen or a popup.
		inMenu = GetIsOwned() && (aniState == PlayerAniState.InChest || Singleton<MainManager>.Instance.GetInMenu() || Singleton<PauseManager>.Instance.Paused || Singleton<PopupManager>.Instance.GetCurrentPopup() != null);
	}

	protected void PromptLogic()
	{
		if (!(characterContentObject != null) || characterContentObject.Character == CharacterType.Loading)
		{
			return;
		}
		// Prompts are hidden during menus, pause, local multiplayer, tutorials, when controls are
		// hidden, or on the trinket squad screen.
		if (Singleton<PauseManager>.Instance.Paused || Singleton<MainManager>.Instance.GetInMenu() || Singleton<MainManager>.Instance.GetCharacterInfoScreenEnabled() || Singleton<MainManager>.Instance.CheckIfLocalMultiplayer() || !Singleton<OptionsManager>.Instance.GetShowControls() || Singleton<OptionsManager>.Instance.GetTutorialActive() || (TrinketManager.Instance != null && TrinketManager.Instance.GetTrinketSquadScreen().GetEnabled()))
		{
			promptTimeFrozen = true;
			Singleton<PromptManager>.Instance.Display(null);
			return;
		}
		// The list is rebuilt every frame, but Display runs only when a Showing flag flips or time
		// resumes.
		List<Prompt> list = new List<Prompt>();
		bool promptsChanged = false;
		if (Time.timeScale == 1f)
		{
			if (promptTimeFrozen)
			{
				promptTimeFrozen = false;
				promptsChanged = true;
			}
		}
		else
		{
			promptTimeFrozen = true;
		}
		if (NearInteractable())
		{
			list.Add(promptInteract);
			if (!promptInteract.Showing)
			{
				promptInteract.Showing = true;
				promptsChanged = true;
			}
		}
		else if (promptInteract.Showing)
		{
			promptInteract.Showing = false;
			promptsChanged = true;
		}
		if (!GetOnEventShip())
		{
			if (commandState == CommandState.Shoot)
			{
				list.Add(promptFire);
				if (livingState == LivingState.Ghost)
				{
					if (!promptGhostAbility.Showing)
					{
						promptGhostAbility.Showing = true;
						promptsChanged = true;
					}
					list.Add(promptGhostAbility);
				}
				else
				{
					if (promptGhostAbility.Showing)
					{
						promptGhostAbility.Showing = false;
						promptsChanged = true;
					}
					// Living players see their character's own ability prompt; ghosts see the
					// ghost ability prompt.
					list.Add(characterContentObject.PromptActiveAbility);
				}
				if (!promptFire.Showing)
				{
					promptFire.Showing = true;
					promptBuild.Showing = false;
					promptsChanged = true;
				}
			}
			else
			{
				list.Add(promptBuild);
				list.Add(promptSuperBuild);
				if (!promptBuild.Showing)
				{
					promptBuild.Showing = true;
					promptFire.Showing = false;
					promptsChanged = true;
				}
			}
			list.Add(promptCommandSwap);
		}
		else if (promptFire.Showing)
		{
			promptFire.Showing = false;
			promptsChanged = true;
		}
		if (promptsChanged)
		{
			Singleton<PromptManager>.Instance.Display(list.ToArray());
		}
	}

	public CharacterContentObject GetCharacterContentObject()
	{
		return characterContentObject;
	}

	public SkinContentObject GetSkinContentObject()
	{
		return skinContentObject;
	}

	public int GetSkinIndex()
	{
		return skinIndex;
	}

	public BannerContentObject GetBannerContentObject()
	{
		return bannerContentObject;
	}

	public RaftContentObject GetSuperRaftContentObject()
	{
		return superRaftContentObject;
	}

	public string GetPlayerName()
	{
		return playerName;
	}

	protected override float GetHeightMax()
	{
		return HEIGHT_MAX;
	}

	public static float GetPingCheckDistance()
	{
		return PING_CHECK_DISTANCE;
	}

	public RoomPlayerProperties GetRoomPlayerProperties()
	{
		return roomPlayerRef.GetRoomPlayerProperties(localIndex);
	}

	public bool GetLockMoveDirection()
	{
		return lockMoveDirection;
	}

	protected RaftType GetPlayerDefaultRaft()
	{
		if (GetTrinketCount(TrinketType.QuanityWood) > 0)
		{
			return RaftType.Flimsy;
		}
		return RaftType.Default;
	}

	public float GetRaftBuildRange()
	{
		if (GetTrinketCount(TrinketType.MagicGlove) > 0 || GetAwesome())
		{
			// MagicGlove or awesome mode gives an effectively unlimited range of 100.
			return 100f;
		}
		if (GetTrinketCount(TrinketType.Dendrokinesis) > 0)
		{
			return BUILD_BASE_RANGE * TrinketManager.EquationLinearUp(GetTrinketCount(TrinketType.Dendrokinesis), 0.2f, true);
		}
		return BUILD_BASE_RANGE;
	}

	public PlayerAniState GetPlayerAniState()
	{
		return aniState;
	}

	public bool GetTargetable()
	{
		if (livingState == LivingState.Normal)
		{
			return aniState != PlayerAniState.InChest;
		}
		return false;
	}

	public virtual bool GetInMenu()
	{
		return inMenu;
	}

	public int GetLocalIndex()
	{
		return localIndex;
	}

	public bool GetIfRaftsAreMaxed()
	{
		return raftsAvailable >= raftsMax;
	}

	public bool GetInputAiming()
	{
		return inputAiming;
	}

	public Vector2 GetMovingDirection()
	{
		return movingDirection;
	}

	protected override bool IsActionable()
	{
		if (base.IsActionable() && !GetInMenu() && GetPlayerAniState() != PlayerAniState.Dead)
		{
			return !Singleton<CutsceneManager>.Instance.GetInCutscene();
		}
		return false;
	}

	public float GetAccountLevel()
	{
		return accountLevel;
	}

	public int GetCharacterLevel()
	{
		return characterLevel;
	}

	public float GetBreathLeft()
	{
		return breathLeft;
	}

	public bool GetChauncyWaterReserveOver()
	{
		return timeOnRaft >= CHAUNCY_SUFFOCATE_START_TIME;
	}

	public override Vector3 GetItemOffset()
	{
		return characterContentObject.GetOffset(aniState, playerAnimator.GetCurrentFrame());
	}

	public bool GetPlayerSetup()
	{
		return playerSetup;
	}

	public override float GetHealthMax()
	{
		return Mathf.Min(healthMax, HEALTH_MAX);
	}

	protected Color GetOutlineColor()
	{
		Color result = Singleton<OptionsManager>.Instance.GetOutlinePlayerColor(GetIsOwned());
		// With more than one local player, each slot's color replaces the owned or ally outline.
		if (roomPlayerRef.GetLocalPlayersPlaying() > 1)
		{
			result = CoolFunctions.ChangeColorAlpha(Singleton<OptionsManager>.Instance.GetLocalPlayerColor(localIndex));
		}
		return result;
	}

	public float GetRaftBuildSpeedPlayerCountModifier(int _playerCount)
	{
		// One player or any count not listed falls back to 0.7.
		switch (_playerCount)
		{
		case 4:
			return 0.85f;
		case 3:
			return 0.8f;
		case 2:
			return 0.75f;
		default:
			return 0.7f;
		}
	}

	public bool GetSuperBuildAvailable()
	{
		if (GetSuperRaftContentObject() != null)
		{
			// Compares whole rafts available with the super raft's cost.
			return raftsAvailable >= GetSuperRaftContentObject().RaftCost;
		}
		return false;
	}

	public bool GetActiveAbilityActive()
	{
		return activeAbilityState != ActiveAbilityState.Off;
	}

	public int GetMaxRaftCount()
	{
		return raftsMax;
	}

	public float GetMaxRaftCooldown()
	{
		return maxBuildCooldown;
	}

	public override void SetGroundState(GroundState _groundState)
	{
		// Resets the ground timer and plays emerge or submerge audio only on an actual change.
		if (_groundState != groundState)
		{
			timeInCurrentGroundState = 0f;
			if (_groundState == GroundState.Land)
			{
				playerAnimator.PlayAudioEmerge();
			}
			else if (_groundState == GroundState.Water)
			{
				playerAnimator.PlayAudioSubmerge();
			}
		}
		base.SetGroundState(_groundState);
	}

	public void SetPlayerName(string _playerName)
	{
		playerName = _playerName;
	}

	public void SetLocalIndex(int _index, bool _creationSet = false)
	{
		localIndex = _index;
		LocalIndexChange(_creationSet);
	}

	protected virtual void LocalIndexChange(bool _creationSet)
	{
		// An index of -1 means no local slot, so cursor and stats are left alone.
		if (localIndex != -1)
		{
			if (GetIsOwned())
			{
				Singleton<CursorManager>.Instance.GetCursor(localIndex).SetPlayerRef(this);
			}
			if (Singleton<MainManager>.Instance.CheckIfLocalMultiplayer())
			{
				SetStatIndex(localIndex);
			}
		}
	}

	public override void SetStatIndex(int _index)
	{
		base.SetStatIndex(_index);
		if (GameManager.Instance != null)
		{
			GameManager.Instance.SetGamePlayerActive(statIndex);
		}
	}

	[ClientRpc]
	public void RpcSetLocalIndex(int _index)
	{
		SetLocalIndex(_index);
	}

	public void SetRoomIndex(int _index)
	{
		roomIndex = _index;
	}

	protected void SetSpriteSize(float _size, float _sizeGoTo)
	{
		// -1 in either argument leaves that value unchanged.
		if (_size != -1f)
		{
			spriteSize = _size;
		}
		if (_sizeGoTo != -1f)
		{
			spriteSizeGoTo = _sizeGoTo;
		}
	}

	protected void SetAniState(PlayerAniState _ani, float _lockTime = 0f, bool _overrideLock = false)
	{
		// Dead or an override always applies; otherwise a lock blocks new states.
		if (!lockAniState || _ani == PlayerAniState.Dead || _overrideLock)
		{
			aniState = _ani;
			if (GetIsOwned())
			{
				// Only the owner starts the timed lock; an override with no lock time clears any
				// lock.
				if (_lockTime != 0f)
				{
					StartCoroutine(LockAniState(_lockTime));
				}
				else if (_overrideLock)
				{
					SetLockAniState(_on: false);
				}
			}
		}
	}

	protected void SetLockAniState(bool _on)
	{
		lockAniState = _on;
	}

	public void SetLockMoveDirection(bool _on, bool _stopMovement)
	{
		lockMoveDirection = _on;
		// Stopping also zeroes direction and input so no drift remains.
		if (_stopMovement)
		{
			movingDirection = Vector2.zero;
			inputMoving = false;
			if (moving)
			{
				SetMoving(_moving: false);
			}
		}
	}

	public virtual void SetRoomPlayerReference(SRBTNetworkRoomPlayer _roomPlayer, int _localIndex)
	{
		roomPlayerRef = _roomPlayer;
		// Only the owner applies the local index passed with the reference.
		if (base.isOwned)
		{
			SetLocalIndex(_localIndex);
		}
		if (_roomPlayer != null)
		{
			SetRoomIndex(_roomPlayer.index);
		}
	}

	protected void SetActiveAbilityState(ActiveAbilityState _state)
	{
		activeAbilityState = _state;
	}

	protected void SetAccountLevel(float _level)
	{
		accountLevel = _level;
	}

	protected void SetCharacterLevel(int _level)
	{
		characterLevel = _level;
	}

	protected void SetBuildHardWaitTime(bool _on)
	{
		buildHardWaitTime = _on;
		// Both turning on and off restart the fallback timer.
		buildHardWaitFallbackCooldown = 0f;
	}

	protected void SetPlayerSetup(bool _on)
	{
		playerSetup = _on;
		// Stats are keyed by local slot in local multiplayer and by playerIndex otherwise.
		if (Singleton<MainManager>.Instance.CheckIfLocalMultiplayer())
		{
			SetStatIndex(localIndex);
		}
		else
		{
			SetStatIndex(playerIndex);
		}
		if (_on)
		{
			Debug.Log("Player #" + playerIndex + " setup!");
		}
	}

	protected void Emote()
	{
		// The spam window runs only while emoteCounter is nonzero; 4 s after the last accepted
		// emote the count clears.
		if (emoteCounter > 0f)
		{
			emoteSpamTime += Time.deltaTime;
			if (emoteSpamTime >= EMOTE_SPAM_TIME)
			{
				emoteSpamTime = 0f;
				emoteCounter = 0f;
			}
		}
		if (emoteDuration > 0f)
		{
			emoteDuration -= Time.deltaTime;
		}
		if (!GetIsOwned())
		{
			return;
		}
		// A press starts an attempt and holding adds time; after 0.125 s the wheel opens.
		if (!emoteWheelAttempt && Singleton<InputHandlerManager>.Instance.GetInput_Emote(InputPressType.Pressed, localIndex))
		{
			emoteWheelAttempt = true;
		}
		else if (emoteWheelAttempt && !emoteWheelActive && Singleton<InputHandlerManager>.Instance.GetInput_Emote(InputPressType.Hold, localIndex))
		{
			emoteHoldTime += Time.deltaTime;
		}
		if (emoteHoldTime >= EMOTE_WHEEL_SHOW_TIME && !emoteWheelActive)
		{
			emoteWheelActive = true;
			Singleton<EmoteManager>.Instance.GetEmoteWheel(localIndex).Toggle(_on: true);
		}
		// Releasing before the wheel opens sends slot 0, a quick tap; otherwise it sends the
		// wheel's chosen slot.
		if (emoteWheelAttempt && Singleton<InputHandlerManager>.Instance.GetInput_Emote(InputPressType.Released, localIndex))
		{
			if (!emoteWheelActive)
			{
				EmotePoup(0);
			}
			else
			{
				EmotePoup(Singleton<EmoteManager>.Instance.GetEmoteWheel(localIndex).GetEmoteChosen());
			}
		}
		// Number inputs send their slot directly, without the wheel.
		int emoteNumber = Singleton<InputHandlerManager>.Instance.GetInputPressed_EmoteNumber(localIndex);
		if (emoteNumber != -1)
		{
			EmotePoup(emoteNumber);
		}
	}

	protected void EmotePoup(int _index)
	{
		emoteHoldTime = 0f;
		emoteWheelAttempt = false;
		emoteWheelActive = false;
		// The wheel closes on every attempt, even when the emote is refused.
		Singleton<EmoteManager>.Instance.GetEmoteWheel(localIndex).Toggle(_on: false);
		// Accepted emotes add to the spam count even when the previous one is still playing and
		// none is sent.
		if (CanEmote())
		{
			emoteSpamTime = 0f;
			emoteCounter += 1f;
			if (emoteDuration <= 0f)
			{
				emoteDuration = EMOTE_DURATION;
				CmdEmote(_index);
			}
		}
		else
		{
			Singleton<MainManager>.Instance.GetTextLogController().CreateSpamLogMessage(TextLogMessageType.EmoteSpam);
		}
	}

	[Command(requiresAuthority = false)]
	protected void CmdEmote(int _emoteSpot)
	{
		if (!IsEmoteSpotInRange(_emoteSpot))
		{
			return;
		}
		RpcEmote(_emoteSpot);
	}

	[ClientRpc]
	protected void RpcEmote(int _emoteSpot)
	{
		// Muted room players' emotes are not shown.
		if (IsEmoteSpotInRange(_emoteSpot) && roomPlayerRef != null && !roomPlayerRef.GetIsMuted())
		{
			emoteController.Activate(emoteContentObjects[_emoteSpot]);
		}
	}

	private bool IsEmoteSpotInRange(int _emoteSpot)
	{
		return emoteContentObjects != null && _emoteSpot >= 0 && _emoteSpot < emoteContentObjects.Length;
	}

	protected virtual bool CanEmote()
	{
		// Emotes are allowed when set up, networked, outside menus and under 4 in the window;
		// failing that, they are allowed only in a one-player session.
		if (GetPlayerSetup() && NetworkClient.active && !GetInMenu() && emoteCounter < EMOTE_SPAM_MAX)
		{
			return true;
		}
		if (Singleton<MainManager>.Instance.GetPlayerCount() > 1)
		{
			return false;
		}
		return true;
	}

	protected void PingLogic()
	{
		// Pinging works only in a game room outside menus and the info screen.
		if (Singleton<MainManager>.Instance.GetGameRoomStateIsGame() && !Singleton<MainManager>.Instance.GetCharacterInfoScreenEnabled() && !GetInMenu())
		{
			if (pingCounter > 0f)
			{
				pingSpamTime += Time.deltaTime;
				if (pingSpamTime >= PING_SPAM_TIME)
				{
					pingSpamTime = 0f;
					pingCounter = 0f;
				}
			}
			if (Singleton<InputHandlerManager>.Instance.GetInputPressed_Ping(localIndex))
			{
				if (CanPing())
				{
					PingPopup();
				}
				else
				{
					Singleton<MainManager>.Instance.GetTextLogController().CreateSpamLogMessage(TextLogMessageType.PingSpam);
				}
			}
		}
	}

	protected void PingPopup()
	{
		PingPopupType pingType = PingPopupType.Enemy;
		bool _onWater = false;
		Vector2 cursorPos = Singleton<CursorManager>.Instance.GetCursor(localIndex).GetPositionWorld();
		// The probe is a 1 by 1 box centred on the cursor.
		Vector2 areaCornerA = new Vector2(cursorPos.x - PING_CHECK_DISTANCE, cursorPos.y + PING_CHECK_DISTANCE);
		Vector2 areaCornerB = new Vector2(cursorPos.x + PING_CHECK_DISTANCE, cursorPos.y - PING_CHECK_DISTANCE);
		// Categories are tried in order (chest layer, heart, money, players or idle egg animals,
		// enemies, rafts), so the first match wins. With no match the ping stays Enemy.
		if (Physics2D.OverlapArea(areaCornerA, areaCornerB, chestLayer))
		{
			PickupDropController pickupDrop = Physics2D.OverlapArea(areaCornerA, areaCornerB, chestLayer).GetComponent<PickupDropController>();
			ShopItemController shopItem = Physics2D.OverlapArea(areaCornerA, areaCornerB, chestLayer).GetComponent<ShopItemController>();
			if (pickupDrop != null)
			{
				if (pickupDrop.GetPickupDropType() == PickupDropType.Bottle)
				{
					pingType = PingPopupType.Bottle;
					if (pickupDrop.GetGroundState() == GroundState.Water)
					{
						_onWater = true;
					}
				}
				else if (pickupDrop.GetPickupDropType() == PickupDropType.Chest)
				{
					pingType = PingPopupType.Chest;
					if (pickupDrop.GetGroundState() == GroundState.Water)
					{
						_onWater = true;
					}
				}
			}
			else if (shopItem != null)
			{
				if (shopItem.GetShopItemType() == ShopItemType.Bottle || shopItem.GetShopItemType() == ShopItemType.RandomBottle)
				{
					pingType = PingPopupType.Bottle;
				}
				else if (shopItem.GetShopItemType() == ShopItemType.Heart)
				{
					pingType = PingPopupType.Heart;
				}
				else if (shopItem.GetShopItemType() == ShopItemType.Egg)
				{
					pingType = PingPopupType.Egg;
				}
			}
		}
		else if (Physics2D.OverlapArea(areaCornerA, areaCornerB, pickUpLayer) && Physics2D.OverlapArea(areaCornerA, areaCornerB, pickUpLayer).TryGetComponent<PickupDropController>(out var result) && result.GetPickupDropType() == PickupDropType.Heart)
		{
			pingType = PingPopupType.Heart;
		}
		else if (Physics2D.OverlapArea(areaCornerA, areaCornerB, pickUpLayer) && Physics2D.OverlapArea(areaCornerA, areaCornerB, pickUpLayer).TryGetComponent<PickupMoneyController>(out var _))
		{
			pingType = PingPopupType.Money;
		}
		else if (Physics2D.OverlapArea(areaCornerA, areaCornerB, playerLayer))
		{
			EntityBase entity = Physics2D.OverlapArea(areaCornerA, areaCornerB, playerLayer).GetComponentInParent<EntityBase>();
			if (entity != null)
			{
				if (entity.GetEntityType() == EntityType.EggAnimal && entity.GetComponent<EggAnimalController>().GetEggAnimalState() == EggAnimalState.Idle)
				{
					pingType = PingPopupType.Egg;
					if (entity.GetGroundState() == GroundState.Water)
					{
						_onWater = true;
					}
				}
				else
				{
					pingType = PingPopupType.Help;
				}
			}
		}
		else if (Physics2D.OverlapArea(areaCornerA, areaCornerB, enemyHurtBoxLayer))
		{
			pingType = PingPopupType.Target;
		}
		else if (RaftCheckerController.CheckForRaftArea(groundLayer, areaCornerA, areaCornerB))
		{
			pingType = PingPopupType.Build;
		}
		// Every ping sent counts toward spam and restarts the window.
		pingCounter += 1f;
		pingSpamTime = 0f;
		CmdPingSpot(pingType, _onWater, cursorPos);
	}

	[Command(requiresAuthority = false)]
	protected void CmdPingSpot(PingPopupType _pingType, bool _onWater, Vector2 _pos)
	{
		RpcPingSpot(_pingType, _onWater, _pos);
	}

	[ClientRpc]
	protected void RpcPingSpot(PingPopupType _pingType, bool _onWater, Vector2 _pos)
	{
		if (roomPlayerRef != null && !roomPlayerRef.GetIsMuted())
		{
			// The server relays the ping; muted players' pings spawn nothing and log nothing.
			PoolManager.Instance.GetPingPool().Spawn(_pos).GetComponent<PingPopupController>()
				.Activate(_pingType, _onWater);
			Singleton<MainManager>.Instance.GetTextLogController().CreatePingLogMessage(_pingType, playerIndex);
		}
	}

	private bool CanPing()
	{
		// A one-player session ignores the ping limit.
		if (pingCounter < PING_SPAM_MAX || Singleton<MainManager>.Instance.GetPlayerCount() <= 1)
		{
			return true;
		}
		return false;
	}

	protected void InteractableInsideRange(InteractableBase _interactable)
	{
		// Keeps the current interactable unless the new one is closer, by squared distance.
		if (!(interactableInRange == null) && !(CoolFunctions.SmartDistance(centerTransform.position, _interactable.GetTransform().position) < CoolFunctions.SmartDistance(centerTransform.position, interactableInRange.GetTransform().position)))
		{
			return;
		}
		interactableInRange = _interactable;
		_interactable.PlayerInsideRangeAction(this);
		// An air-drop raft interactable requests a drop at once unless the player is airborne.
		if (_interactable.GetInteractableType() == InteractableType.AirDropAvailableRaft && groundState != GroundState.Air)
		{
			CmdAirDrop(SpawnDropStyle.AvailableRaft, Vector2.zero, SpawnDropObjectStyle.Entity);
		}
	}

	protected void InteractableOutsideRange(InteractableBase _interactable)
	{
		if (_interactable != null)
		{
			_interactable.PlayerOutsideRangeAction(this);
			interactableInRange = null;
		}
	}

	protected virtual bool NearInteractable()
	{
		if (interactableInRange != null && interactableInRange.GetCanInteractWith())
		{
			return true;
		}
		return false;
	}

	protected virtual void CheckTutorialPrompts()
	{
	}

	protected bool TutorialRestrictCommandSwap()
	{
		if (GameManager.Instance != null && Singleton<OptionsManager>.Instance.GetTutorialActive() && !Singleton<MainManager>.Instance.GetTutorialInfoController().GetCanCommandSwap())
		{
			return true;
		}
		return false;
	}

	protected bool TutorialRestrictBreathing()
	{
		if (GameManager.Instance != null && Singleton<OptionsManager>.Instance.GetTutorialActive() && !Singleton<MainManager>.Instance.GetTutorialInfoController().GetCanBreathe())
		{
			return true;
		}
		return false;
	}

	protected virtual void CheckInputs()
	{
		if (Singleton<InputHandlerManager>.Instance.GetSRBTPlayerInput(localIndex) != null && Singleton<InputHandlerManager>.Instance.GetSRBTPlayerInput(localIndex).GetPlayerRef() == null)
		{
			Singleton<InputHandlerManager>.Instance.GetSRBTPlayerInput(localIndex).SetPlayerRef(this);
		}
		// Buttons over UI are ignored; the five flags are read before the actionable check, so
		// they update even while blocked.
		inputShooting = Singleton<InputHandlerManager>.Instance.GetInput_Fire(InputPressType.Hold, localIndex) && !CoolFunctions.IsCursorOverUI();
		inputShootingPress = Singleton<InputHandlerManager>.Instance.GetInput_Fire(InputPressType.Pressed, localIndex) && !CoolFunctions.IsCursorOverUI();
		inputShootingRelease = Singleton<InputHandlerManager>.Instance.GetInput_Fire(InputPressType.Released, localIndex) && !CoolFunctions.IsCursorOverUI();
		inputActiveAbility = Singleton<InputHandlerManager>.Instance.GetInput_ActiveAbility(InputPressType.Hold, localIndex) && !CoolFunctions.IsCursorOverUI();
		inputActiveAbilityPress = Singleton<InputHandlerManager>.Instance.GetInput_ActiveAbility(InputPressType.Pressed, localIndex) && !CoolFunctions.IsCursorOverUI();
		if (Singleton<MainManager>.Instance.GetCharacterInfoScreenEnabled() || !IsActionable())
		{
			return;
		}
		// Press, release and hold are exclusive per frame, in that order.
		if (Singleton<InputHandlerManager>.Instance.GetInput_Interact(InputPressType.Pressed, localIndex))
		{
			if (interactableInRange != null)
			{
				interactableInRange.PressInteract(this);
			}
		}
		else if (Singleton<InputHandlerManager>.Instance.GetInput_Interact(InputPressType.Released, localIndex))
		{
			if (interactableInRange != null)
			{
				interactableInRange.ReleaseInteract(this);
			}
		}
		else if (Singleton<InputHandlerManager>.Instance.GetInput_Interact(InputPressType.Hold, localIndex) && interactableInRange != null)
		{
			interactableInRange.HoldInteract();
		}
	}

	public virtual void Dropout()
	{
		// Marks this local slot not playing before the server destroys the object.
		if (Singleton<MainManager>.Instance.GetLocalRoomPlayer() != null)
		{
			Singleton<MainManager>.Instance.GetLocalRoomPlayer().CmdSetIsPlaying(localIndex, _playing: false);
		}
		CmdDestroySelf();
	}

	[Command(requiresAuthority = true)]
	public void CmdDestroySelf()
	{
		NetworkServer.Destroy(base.gameObject);
	}

	private bool PlayerIsLoading()
	{
		return characterContentObject.Character == CharacterType.Loading;
	}

	private void LoadingSpinnerLogic()
	{
		// Hides the spinner once real character content replaces the Loading placeholder; it never
		// turns it back on.
		if (!PlayerIsLoading() && loadingSpinner.enabled)
		{
			loadingSpinner.enabled = false;
		}
	}

	public void PlayerEffectDisplayLogic()
	{
		if (GameManager.Instance != null)
		{
			PlayerEffectUIIconHandler uiIconHandler = GameManager.Instance.GetGameCanvas().GetPlayerEffectIconHandler();
			if (uiIconHandler != null && Singleton<MainManager>.Instance.CheckIfLocalSinglePlayer())
			{
				if (playerDistanceSearcher != null)
				{
					int trinketCount = GetTrinketCount(TrinketType.BFFRing);
					// BFF range grows per extra ring: with 2 rings it is BFF_RING_DISTANCE plus
					// one BFF_RING_DISTANCE_INCREASE.
					float _distance = (float)(trinketCount - 1) * TrinketManager.BFF_RING_DISTANCE_INCREASE + TrinketManager.BFF_RING_DISTANCE;
					if (trinketCount > 0 && playerDistanceSearcher.DistanceChecker(_distance))
					{
						// These flags are also read by SetMovementSpeed, GetShootRateTrinketValue
						// and BuildCooldown, so their multipliers depend on these checks.
						bffRingActive = true;
						uiIconHandler.AddPlayerEffectIcon(PlayerEffectIconType.BFFRing, -1f);
					}
					else
					{
						bffRingActive = false;
						uiIconHandler.RemovePlayerEffectIcon(PlayerEffectIconType.BFFRing);
					}
					if (GetTrinketCount(TrinketType.LoneBindle) > 0 && !playerDistanceSearcher.GetHasEntityTarget())
					{
						lonelyBindleActive = true;
						uiIconHandler.AddPlayerEffectIcon(PlayerEffectIconType.LoneBindle, -1f);
					}
					else
					{
						lonelyBindleActive = false;
						uiIconHandler.RemovePlayerEffectIcon(PlayerEffectIconType.LoneBindle);
					}
					int trinketCount2 = GetTrinketCount(TrinketType.FamilyToolbox);
					float _distance2 = (float)(trinketCount2 - 1) * TrinketManager.FAMILY_TOOLBOX_STACK_INCREASE + TrinketManager.FAMILY_TOOLBOX_DISTANCE;
					if (trinketCount2 > 0 && playerDistanceSearcher.DistanceChecker(_distance2))
					{
						familyToolboxActive = true;
						uiIconHandler.AddPlayerEffectIcon(PlayerEffectIconType.FamilyToolbox, -1f);
					}
					else
					{
						familyToolboxActive = false;
						uiIconHandler.RemovePlayerEffectIcon(PlayerEffectIconType.FamilyToolbox);
					}
					if (playerDistanceSearcher.GetHauntedLanternInRange())
					{
						hauntedLanternActive = true;
						uiIconHandler.AddPlayerEffectIcon(PlayerEffectIconType.HauntedLantern, -1f);
					}
					else
					{
						hauntedLanternActive = false;
						uiIconHandler.RemovePlayerEffectIcon(PlayerEffectIconType.HauntedLantern);
					}
				}
				// WaterShoes stays active only for a trinket-based window after each ground state
				// change.
				if (GetTrinketCount(TrinketType.WaterShoes) > 0 && timeInCurrentGroundState < TrinketManager.EquationHyperbolicUp(GetTrinketCount(TrinketType.WaterShoes), 0.15f, true))
				{
					waterShoesActive = true;
					uiIconHandler.AddPlayerEffectIcon(PlayerEffectIconType.WaterShoes, -1f);
				}
				else
				{
					waterShoesActive = false;
					uiIconHandler.RemovePlayerEffectIcon(PlayerEffectIconType.WaterShoes);
				}
				if (GetQuickDrawColaActive())
				{
					uiIconHandler.AddPlayerEffectIcon(PlayerEffectIconType.QuickDrawCola, -1f);
				}
				else
				{
					uiIconHandler.RemovePlayerEffectIcon(PlayerEffectIconType.QuickDrawCola);
				}
				if (currentRaftType == RaftType.Buddy)
				{
					uiIconHandler.AddPlayerEffectIcon(PlayerEffectIconType.Speed, -1f);
				}
				else
				{
					uiIconHandler.RemovePlayerEffectIcon(PlayerEffectIconType.Speed);
				}
				if (currentRaftType == RaftType.Construction)
				{
					uiIconHandler.AddPlayerEffectIcon(PlayerEffectIconType.BuildRate, -1f);
				}
				else
				{
					uiIconHandler.RemovePlayerEffectIcon(PlayerEffectIconType.BuildRate);
				}
				if (currentRaftType == RaftType.Marksman)
				{
					uiIconHandler.AddPlayerEffectIcon(PlayerEffectIconType.FireRate, -1f);
				}
				else
				{
					uiIconHandler.RemovePlayerEffectIcon(PlayerEffectIconType.FireRate);
				}
				if (statusEffectController != null)
				{
					if (statusEffectController.CheckForStatus(StatusEffectState.Burn))
					{
						uiIconHandler.AddPlayerEffectIcon(PlayerEffectIconType.Burn, -1f);
					}
					else
					{
						uiIconHandler.RemovePlayerEffectIcon(PlayerEffectIconType.Burn);
					}
					if (statusEffectController.CheckForStatus(StatusEffectState.Freeze))
					{
						uiIconHandler.AddPlayerEffectIcon(PlayerEffectIconType.Freeze, -1f);
					}
					else
					{
						uiIconHandler.RemovePlayerEffectIcon(PlayerEffectIconType.Freeze);
					}
					if (statusEffectController.CheckForStatus(StatusEffectState.Shock))
					{
						uiIconHandler.AddPlayerEffectIcon(PlayerEffectIconType.Shock, -1f);
					}
					else
					{
						uiIconHandler.RemovePlayerEffectIcon(PlayerEffectIconType.Shock);
					}
				}
			}
			// The heal icon shows while the heal raft cooldown is partway or on a Heal raft; it
			// starts at cooldown / HEAL_RAFT_COOLDOWN.
			if (((healRaftCooldown < HEAL_RAFT_COOLDOWN && healRaftCooldown > 0f) || currentRaftType == RaftType.Heal) && GetLivingState() == LivingState.Normal)
			{
				float initTime = healRaftCooldown / HEAL_RAFT_COOLDOWN;
				playerEffectIconHandler.AddPlayerEffectIcon(PlayerEffectIconType.HealOverTime, initTime);
			}
			else
			{
				playerEffectIconHandler.RemovePlayerEffectIcon(PlayerEffectIconType.HealOverTime);
			}
		}
	}
}
