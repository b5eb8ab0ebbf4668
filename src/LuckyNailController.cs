/*
 * Fires a nail that flies at the weapon's bullet speed and, for the first two seconds after
 * Activate, steers toward the nearest enemy found by the attached searcher. Update re-aims each
 * frame while tracking is on, and FixedUpdate applies the velocity from the current angle. Once
 * the two-second window ends, the nail keeps its last heading until the destroy timer removes it.
 */
using FMODUnity;
using Mirror;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LuckyNailController : PlayerAttackController
{
	#region VALUES
	[SerializeField] private float searchRadius = 5f;
	[Header("Lucky Nail")]
	[SerializeField] private EnemySearchController enemySearcher;
	[SerializeField] private FMODAudio audioLuckyNail;
	private float currentSpeed = 2f;
	#endregion

	#region VARIABLES
	private EnemyController closestEnemy = null;
	private bool canTrack = false;
	#endregion

	#region FUNCTIONS
	protected override void Awake()
	{
		base.Awake();
		// Reads the speed from the weapon content in Awake, so changes to BulletSpeed made after
		// Awake are not picked up.
		currentSpeed = weaponContentObject.BulletSpeed;
	}
	protected override void Update()
	{
		base.Update();
		if (canTrack)
		{
			FindClosestEnemy();
			if (closestEnemy != null)
			{
				// Re-aiming every frame makes the nail curve toward the target rather than snap to
				// it once.
				SetAngle(CoolFunctions.GetAngleBetweenTwoPoints(trans.position, closestEnemy.GetCenterTransform().position));
			}
		}
	}

	public void Activate(bool _real, float _defaultAngle)
	{
		// Tracking starts before the angle is set, so during the first frame the default angle is
		// in force until Update aims at an enemy.
		StartCoroutine(SetupTracking());
		SetReal(_real);
		SetBoxCollider(true);
		SetAngle(_defaultAngle);
		audioLuckyNail.PlaySpacialInstance(trans);
		enemySearcher.ClearEnemyList();
		enemySearcher.SetRadius(searchRadius);
		StartCoroutine(DestroySelfAtTime(weaponContentObject.DestroyTime));
		setup = true;
	}

	private void FixedUpdate()
	{
		if (setup)
		{
			// Velocity is reassigned every physics step, which overrides any other force acting on
			// the body.
			rb.velocity = currentSpeed * 1 * angleVector;
		}
	}

	private void FindClosestEnemy()
	{
		if (closestEnemy == null && enemySearcher.GetEnemyCount() > 0)
		{
			// If every entry is null or a Lightning enemy, lowestIndex stays 0, so entry 0 is
			// taken as the target.
			int lowestIndex = 0;
			float lowestDist = Mathf.Infinity;

			for (int i = 0; i < enemySearcher.GetEnemyCount(); i++)
			{
				EnemyController enemy = enemySearcher.GetEnemyList()[i];
				// Lightning enemies are never chosen as targets.
				if (enemy != null && enemy.GetEnemyType() != EnemyType.Lightning)
				{
					float dist = CoolFunctions.SmartDistance(trans.position, enemy.GetCenterTransform().position);
					if (lowestDist > dist)
					{
						lowestDist = dist;
						lowestIndex = i;
					}
				}
			}

			closestEnemy = enemySearcher.GetEnemyList()[lowestIndex];
		}
		else if (closestEnemy != null)
		{
			// Drops the target when it is disabled, its hurtbox is off, or SmartDistance exceeds
			// searchRadius squared, which is 25 for the default radius of 5. Removing it from the
			// searcher stops the same enemy from being picked again on the next frame.
			if (!closestEnemy.isActiveAndEnabled || !closestEnemy.GetHurtboxActive() ||
				CoolFunctions.SmartDistance(trans.position, closestEnemy.GetCenterTransform().position) > Mathf.Pow(searchRadius, 2))
			{
				enemySearcher.RemoveEnemy(closestEnemy);
				closestEnemy = null;
			}
		}
	}

	private IEnumerator SetupTracking()
	{
		canTrack = true;
		// Tracking lasts two seconds. A second Activate while the first coroutine is still running
		// gets cut short when the earlier coroutine clears the flag.
		yield return CoolFunctions.GetWait(2f);
		canTrack = false;
	}
	#endregion
}
