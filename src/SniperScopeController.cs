/*
 * Shows a scope sprite that follows a chosen enemy's center, fades in, then fades out and returns
 * to its pool. Setup picks the target and starts a 0.75 s sequence. Update eases the color toward
 * white while fadeIn is set and toward transparent otherwise, but only while active is true.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using JamesFrowen.Spawning;
using FMODUnity;

public class SniperScopeController : MonoBehaviour
{
	#region VALUES
	/// <summary>
	/// The total lifetime of 0.75 s is split 0.75/0.25 by Unspawn: fading out begins at 0.5625 s
	/// and the unspawn happens 0.1875 s later.
	/// </summary>
	public const float SNIPER_SCOPE_UNSPAWN_TIME = 0.75f;
	private const float SNIPER_MOVE_SPEED = 10f;
	private const float SNIPER_FADE_SPEED = 10f;

	[Header("Values")]
	[SerializeField] private bool active = false;
	[SerializeField] FMODAudio audioSniperScope;
	//Colors.
	private Color fadedColor = new Color(1, 1, 1, 0);
	#endregion

	#region VARIABLES
	private Transform targetTrans = null;
	private bool fadeIn = false;

	private SpriteRenderer sr;
	private Transform trans;
	private PrefabPoolBehaviour poolBehav;
	#endregion

	#region FUNCTIONS
	private void Awake()
	{
		sr = GetComponent<SpriteRenderer>();
		trans = transform;
		poolBehav = GetComponent<PrefabPoolBehaviour>();
	}

	private void Update()
	{
		if (active)
		{
			if (fadeIn && targetTrans != null)
			{
				// Lerping by deltaTime times 10 each frame closes about a tenth of the remaining
				// gap per frame at 100 fps, which gives an eased fade-in. The fade-out uses twice
				// that rate.
				sr.color = Color.Lerp(sr.color, Color.white, Time.deltaTime * SNIPER_MOVE_SPEED);
				// The position follows the target only while fading in, so during the fade-out the
				// scope stays where the target last was.
				trans.position = targetTrans.position;
			}
			else
			{
				sr.color = Color.Lerp(sr.color, fadedColor, Time.deltaTime * SNIPER_FADE_SPEED * 2);
			}
		}
	}

	public void Setup(int _enemyIndex)
	{
		EnemyController enemy = GameManager.Instance.GetEnemySpawnController().GetEnemyFromIndex(_enemyIndex);
		if (enemy != null)
		{
			targetTrans = enemy.GetCenterTransform();
		}
		else
		{
			targetTrans = null;
		}

		// With no target, the scope stays inactive and invisible, but the Unspawn timer still
		// starts so the object still returns to the pool.
		if (targetTrans != null)
		{
			sr.color = fadedColor;
			active = true;
			fadeIn = true;
		}
		StartCoroutine(Unspawn());
	}

	private IEnumerator Unspawn()
	{
		yield return CoolFunctions.GetWait(SNIPER_SCOPE_UNSPAWN_TIME * 0.75f);
		fadeIn = false;
		audioSniperScope.PlayOneShot();

		yield return CoolFunctions.GetWait(SNIPER_SCOPE_UNSPAWN_TIME * 0.25f);
		active = false;
		poolBehav.Unspawn();
	}
	#endregion
}
