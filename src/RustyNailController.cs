/*
 * Fires a nail that flies in a straight line at the weapon's bullet speed along the angle passed
 * to Activate, with no homing, until the weapon's destroy time has elapsed.
 */
using FMODUnity;
using Mirror;
using UnityEngine;

public class RustyNailController : PlayerAttackController
{
	#region VALUES
	private float currentSpeed = 2f;
	#endregion
	#region FUNCTIONS
	protected override void Awake()
	{
		base.Awake();
		currentSpeed = weaponContentObject.BulletSpeed;
	}

	public void Activate(bool _real, float _angle)
	{
		SetReal(_real);
		SetAngle(_angle);
		SetBoxCollider(true);
		StartCoroutine(DestroySelfAtTime(weaponContentObject.DestroyTime));
		setup = true;
	}

	private void FixedUpdate()
	{
		if (setup)
		{
			rb.velocity = currentSpeed * 1 * angleVector;
		}
	}
	#endregion
}
