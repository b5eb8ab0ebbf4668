/*
 * A pooled portal tied to one GamePlayer. Setup binds that player to the magnet and attack
 * controllers and grows the portal in. FixedUpdate spins the layers, and while the player is set
 * the portal collects nearby money, coin and soul pickups for them. It exposes its slow power
 * through ISlow. Toggle(false), whether called directly or triggered when the player reference
 * becomes null, shrinks the portal and returns it to the pool once the tween completes.
 */
using DG.Tweening;
using JamesFrowen.Spawning;
using Mirror;
using UnityEngine;

public class GhostSlowPortalController : MonoBehaviour, ISlow {
    /// <summary>
    /// Pickups are collected only within 1 unit of the portal's position, measured with
    /// SmartDistance, even if the trigger touches them farther out.
    /// </summary>
    private const float PICKUP_DISTANCE = 1f;
    [Header("References")]
    [SerializeField] private PlayerAttackController playerAttackController;
    [SerializeField] private MagnetController magnetController;
    [SerializeField] private GamePlayer gamePlayer;
    [SerializeField] private Transform[] portalLayer;
    [Header("Values")]
    [SerializeField] private float slowPower = 0.5f;
    [SerializeField] private bool active;
    [Header("Visual")]
    [SerializeField] private float transparentValue = 0.6f;
    [SerializeField] private float rotateAmountBase = 2f;
    [SerializeField] private float rotateAmountLayerAdd = 2f;
    [SerializeField] private bool baseNegative = true;
    [SerializeField] private float growTime = 0.25f;
    [SerializeField] private float shrinkTime = 0.25f;
    [Header("Tweening")]
    [SerializeField] private Ease growEase;
    [SerializeField] private Ease shrinkEase;
    [Header("Audio")]
    [SerializeField] private FMODAudio audioPortalOpen;
    [SerializeField] private FMODAudio audioPortalClose;

    private Transform trans;
    private PrefabPoolBehaviour poolBehaviour;

    #region MonoBehaviour
    private void Awake() {
        trans = transform;
        poolBehaviour = GetComponent<PrefabPoolBehaviour>();
    }

    public void PoolDestroySelf() {
        // active is cleared before unspawning, so a reused instance starts closed and Toggle(true)
        // can open it again.
        active = false;
        poolBehaviour.Unspawn();
    }

    private void FixedUpdate() {
        float tempRotateAmount = rotateAmountBase;
        bool tempNegative = baseNegative;
        // Each layer turns by a bigger step than the one before, in alternating directions; with
        // base 2, add 2 and baseNegative true, the layers rotate -2, +4 and -6 degrees per fixed
        // step.
        foreach (Transform layer in portalLayer) {
            layer.localEulerAngles += new Vector3(0, 0, tempRotateAmount * ((tempNegative) ? -1 : 1));
            tempRotateAmount += rotateAmountLayerAdd;
            // The toggle is local, so every FixedUpdate starts again from baseNegative.
            tempNegative = !tempNegative;
        }

        // A lost player reference closes the portal, and because Toggle only acts while active,
        // the close happens once.
        if (active && gamePlayer == null) {
            Toggle(false);
        }
    }

    private void OnTriggerStay2D(Collider2D _other) {
        // A pickup counts only if it has the Pickup tag, a LocalPickupDropController, is available
        // and is within PICKUP_DISTANCE.
        if (gamePlayer != null &&
            _other.CompareTag("Pickup") &&
            _other.TryGetComponent(out LocalPickupDropController pickupDropController) &&
            pickupDropController.GetAvailable() && 
            CoolFunctions.SmartDistance(trans.position, pickupDropController.GetTransform().position) <= PICKUP_DISTANCE) {
            if (pickupDropController.GetPickupDropType() == PickupDropType.Money) {
                // Money and coins both read their amount from the PickupMoneyController on the
                // same collider and are unspawned after crediting.
                gamePlayer.ObtainMoney(_other.GetComponent<PickupMoneyController>().GetMoneyAmount());
                pickupDropController.Unspawn();
            } else if (pickupDropController.GetPickupDropType() == PickupDropType.Coin) {
                gamePlayer.ObtainCoin(_other.GetComponent<PickupMoneyController>().GetMoneyAmount());
                pickupDropController.Unspawn();
            } else if (pickupDropController.GetPickupDropType() == PickupDropType.Soul && gamePlayer.GetIsOwned()) {
                gamePlayer.ObtainSoul();
                pickupDropController.Unspawn();
            }
        }
    }
    #endregion

    #region Portal Logistics (Toggling, Tweening)
    public void Toggle(bool _on) {
        // Opening only acts while inactive: it kills any running tween and grows the scale from
        // zero to 1 over growTime.
        if (_on && !active) {
            ToggleAction(true);
            float switchToScale = 1f;
            
            transform.DOKill();
            transform.localScale = Vector3.zero;
            transform.DOScale(switchToScale, growTime).SetEase(growEase);
        } else if (!_on && active) {
            ToggleAction(false);
            // Closing keeps the current scale, so a half-grown portal shrinks from where it is,
            // and the object unspawns only when the shrink tween completes.
            float currentScale = transform.localScale.x;
            float switchToScale = 0f;
            
            transform.DOKill();
            transform.localScale = Vector3.one * currentScale;
            transform.DOScale(switchToScale, shrinkTime).SetEase(shrinkEase).OnComplete(() => {
                PoolDestroySelf();
            });
        }
    }
    private void ToggleAction(bool _on) {
        active = _on;

        // A sound is skipped if its instance is already playing, so quick toggles don't stack open
        // or close sounds.
        if (_on && !audioPortalOpen.IsInstancePlaying()) {
            audioPortalOpen.PlaySpacialInstance(transform, false);
        } else if (!_on && !audioPortalClose.IsInstancePlaying()) {
            audioPortalClose.PlaySpacialInstance(transform, false);
        }
    }
    #endregion

    #region ISlow
    public float GetSlowPower() {
        return slowPower;
    }
    public bool GetActive() {
        return active;
    }
    #endregion

    #region IPickupDrop
    /// <summary>
    /// Accepts exactly money, coin and soul, the three types that OnTriggerStay2D handles.
    /// </summary>
    public bool CanPickup(PickupDropType _pickupType) {
        if (_pickupType == PickupDropType.Money || _pickupType == PickupDropType.Coin || _pickupType == PickupDropType.Soul) {
            return true;
        }
        return false;
    }
    #endregion

    #region Setup
    public void Setup(GamePlayer _gamePlayer) {
        gamePlayer = _gamePlayer;
        magnetController.SetPlayerRef(_gamePlayer);
        // With a null player the magnet still gets the null reference and attack setup is skipped;
        // the portal still opens, and the next FixedUpdate closes it.
        if (gamePlayer != null) {
            int statIndex = gamePlayer.GetStatIndex();
            int playerIndex = gamePlayer.GetPlayerIndex();

            playerAttackController.SetPlayerIndex(playerIndex);
            playerAttackController.SetEntity(gamePlayer);
            // The attack is real only on the server and local only for the owning player.
            playerAttackController.SetReal(gamePlayer.isServer);
            playerAttackController.SetLocalPlayer(gamePlayer.GetIsOwned());
            playerAttackController.SetAttackIndex(CoolFunctions.GetCustomIndex(statIndex, statIndex + 10, 20));
        }
        Toggle(true);
    }
    public void SetColors(Color[] _colors) {
        for (int i = 0; i < portalLayer.Length; i++) {
            // Each layer takes the RGB of the color at the same index, with alpha set to
            // transparentValue, so _colors needs at least as many entries as portalLayer.
            portalLayer[i].GetComponent<SpriteRenderer>().color = new Color(_colors[i].r, _colors[i].g, _colors[i].b, transparentValue);
        }
    }
    #endregion
}
