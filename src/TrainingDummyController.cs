/*
 * A training target that takes hits from player attacks, shows a running damage-per-second
 * readout, and plays hurt feedback such as damage numbers, sounds and impact flashes.
 * OnTriggerStay2D sends every overlapping collider to Hurt. Hurt filters by tag, skips attack
 * indexes recorded by lasting hitboxes, adds the damage to the DPS total, and triggers the
 * effects. Update advances the DPS timers and hides the readout after two seconds without a hit.
 */
using FMODUnity;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class TrainingDummyController : MonoBehaviour
{
	private const float RESET_DPS_TEXT_TIME = 2f;

	#region VALUES
	[Header("References")]
	[SerializeField] private Transform centerTransform;
	[SerializeField] private TMP_Text dpsText;
	#endregion

	#region VARIABLES
	//HURT BY
	protected List<int> attackIndexesHurtBy = new List<int>();

	private SpriteRenderer sr;
	private TwoAnimatorController twoAnimator;
	private Transform trans;

	private float dpsDamageDealt = 0f;
	private float timeNotDamaged = 0f;// Timer to reset dps damage.
	/// <summary>
	/// Counts the seconds since the first hit of the current DPS window. It is the divisor for the
	/// displayed value.
	/// </summary>
	private float timeFirstAttack = 0f;
	#endregion

	#region FUNCTIONS
	private void Awake()
	{
		sr = GetComponent<SpriteRenderer>();
		twoAnimator = GetComponent<TwoAnimatorController>();
		trans = transform;
	}
	private void Update()
	{
		DPSTextLogic();
		CoolFunctions.SortingOrderUpdate(sr, trans.position.y);
	}

	private void DPSTextLogic()
	{
		// The timers advance only after some damage has been recorded, so an idle dummy never
		// reaches the reset branch with stale time.
		if (dpsDamageDealt > 0)
		{
			timeFirstAttack += Time.deltaTime;
			timeNotDamaged += Time.deltaTime;
		}
		// After 2 s without a hit, the total and both timers are cleared and the text is hidden,
		// which starts a fresh measurement window on the next hit.
		if (timeNotDamaged >= RESET_DPS_TEXT_TIME)
		{
			dpsDamageDealt = 0;
			timeNotDamaged = timeFirstAttack = 0f;

			dpsText.enabled = false;
		}
	}

	protected void OnTriggerStay2D(Collider2D _other)
	{
		Hurt(_other);
	}

	public float Hurt(Collider2D _other)
	{
		float damage = 0;
		if (_other.CompareTag("Bullet") || _other.CompareTag("PlayerAttack"))
		{
			// Falls back to the parent for attacks whose collider sits on a child object. Each
			// later line assumes one of these lookups succeeds.
			PlayerAttackController playerAttack = _other.GetComponent<PlayerAttackController>();
			if (playerAttack == null)
			{
				playerAttack = _other.GetComponentInParent<PlayerAttackController>();
			}

			BulletController bullet = _other.GetComponent<BulletController>();
			WeaponContentObject weaponContent = playerAttack.GetWeaponContent();
			BulletSpriteContentObject bulletContent = playerAttack.GetBulletSpriteContent();
			playerAttack.GetEntity();

			//If attack index is already hurt by, return.
			if (attackIndexesHurtBy.Contains(playerAttack.GetAttackIndex()))
			{
				// An index that is already recorded still consumes a destroy-on-hit projectile,
				// but it deals no damage and adds nothing to the DPS total.
				if (weaponContent.DestroyOnHit && !weaponContent.Explode)
				{
					playerAttack.CallDestroy(true);
				}

				return 0;
			}
			//Damage.
			damage = playerAttack.GetDamage();

			//DPS.
			dpsDamageDealt += (int)(damage * 10);
			timeNotDamaged = 0;
			dpsText.enabled = true;
			// The divisor is clamped to at least 1 s. So 23 recorded after 0.4 s shows 23, while
			// 46 after 2 s shows 23.
			dpsText.text = (CoolFunctions.ConvertToDecimalPlace1(dpsDamageDealt / Mathf.Max(1, timeFirstAttack))).ToString();

			//Sprite renderer.
			twoAnimator.SetIdle(false);
			// Flips the sprite when the hit comes from the right of the center.
			sr.flipX = _other.transform.position.x > centerTransform.position.x;

			//Spawn a hurt number.
			if (damage > 0 && playerAttack != null && playerAttack.GetLocalPlayer())
			{
				Vector3 pos = centerTransform.position;
				DamageNumberType damageNumberType = (playerAttack != null && playerAttack.GetCritical()) ? DamageNumberType.Critical : DamageNumberType.Default;
				ShowDamageNumber(damage, pos, damageNumberType);
				PlayHurtSound(damageNumberType);
			}

			//Flash.
			if (bulletContent != null && bulletContent.GetBulletImpactColor() != BulletImpactColor.None)
			{
				float max = 0.15f;
				// A random offset of up to 0.15 on each axis keeps repeated flashes from stacking
				// on one spot.
				Vector3 offset = new Vector3(Random.Range(-max, max), Random.Range(-max, max), 0);

				Vector3 pos = playerAttack.GetCenterPosition();
				if (weaponContent.Weapon == WeaponType.Sniper)
				{
					// For sniper shots, the flash is placed at the point of the hitting collider
					// closest to the dummy rather than at the attack's center.
					pos = _other.ClosestPoint(trans.position);
				}

				if (bullet != null && bullet.GetBulletValues().Critical)
				{
					PoolManager.Instance.SpawnCriticalImpactFlash(bulletContent.GetBulletImpactColor(), pos + offset);
				}
				else
				{
					PoolManager.Instance.SpawnBulletImpactFlash(bulletContent.GetBulletImpactColor(), pos + offset);
				}
			}


			//If lasting, start coroutine to keep building up attackIndexesHurtBy.
			if (weaponContent.LastingHitbox)
			{
				// EnemyIFrames sets how long this attack index is ignored. A value of -1 keeps it
				// ignored permanently.
				StartCoroutine(CollectAttackHurtBy(playerAttack.GetAttackIndex(), weaponContent.EnemyIFrames));
			}

			//Cool Effects.
			if (weaponContent.DestroyOnHit && !weaponContent.Explode)
			{
				playerAttack.CallDestroy(true);
			}
			// Exploding attacks are never destroyed by the branch above. They call Explode
			// instead.
			if (weaponContent.Explode)
			{
				playerAttack.Explode();
			}
		}

		return damage;
	}

	protected void ShowDamageNumber(float _damage, Vector3 _pos, DamageNumberType _damageNumberType)
	{
		PoolManager.Instance.DamageNumberEffect(_damageNumberType, _pos + Vector3.up, _damage);
	}

	//Takes attack index to add and a timerfor how long it should stay in the attackIndexesHurtBy.
	protected IEnumerator CollectAttackHurtBy(int _playerAttackIndex, float _time)
	{
		attackIndexesHurtBy.Add(_playerAttackIndex);
		if (_time != -1)
		{
			yield return CoolFunctions.GetWait(_time);
			// List.Remove drops only one occurrence, so an index added twice needs both timers to
			// run out before it can hit again.
			if (attackIndexesHurtBy.Contains(_playerAttackIndex))
			{
				attackIndexesHurtBy.Remove(_playerAttackIndex);
			}
		}
	}

	private void PlayHurtSound(DamageNumberType _damageNumberType)
	{
		switch (_damageNumberType)
		{
			// Critical hits use their own sound. Burn and every other type share the enemy-hurt
			// sound.
			case DamageNumberType.Critical:
				ContentManager.Instance.PlayAudioCriticalHit(centerTransform);
				break;
			case DamageNumberType.Burn:
				ContentManager.Instance.PlayAudioEnemyHurt(centerTransform);
				break;
			default:
				ContentManager.Instance.PlayAudioEnemyHurt(centerTransform);
				break;
		}
	}
	#endregion
}
