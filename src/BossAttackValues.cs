/*
 * A plain container for three boss attack settings (shot count, shot time, bullet speed), each
 * defaulting to 1.
 */
using Mirror;
using UnityEngine;

public class BossAttackValues
{
	public int AmountToShoot = 1;
	public float ShootTime = 1;
	public float BulletSpeed = 1;

	public BossAttackValues()
	{
		AmountToShoot = 1;
		ShootTime = 1;
		BulletSpeed = 1;
	}

	public BossAttackValues(int _amount, float _time, float _speed)
	{
		AmountToShoot = _amount;
		ShootTime = _time;
		BulletSpeed = _speed;
	}
}
