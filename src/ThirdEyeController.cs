/*
 * Drives a pooled portal effect with front and back rings that spin at different rates and a claw
 * animation that is triggered separately. Activate resets the transform, the animation and the
 * spin, records the parent, and increments the pool manager's portal counter. CallDestroy
 * decrements that counter and unspawns the effect, so every activation needs a matching
 * CallDestroy to keep the count balanced.
 */
using JamesFrowen.Spawning;
using Mirror;
using UnityEngine;

public class ThirdEyeController : MonoBehaviour
{
	private const float ROTATE_POWER_FRONT = 250f;
	private const float ROTATE_POWER_BACK = 125f;

	#region VALUES
	[Header("Third Eye")]
	[SerializeField] private PrefabPoolBehaviour prefabPoolBehaviour;
	[SerializeField] private SingleAnimatorController clawAni;
	[SerializeField] private Transform clawTrans;
	[SerializeField] private Transform portalFrontTrans;
	[SerializeField] private Transform portalBackTrans;
	#endregion

	#region VARIABLES
	private Transform parentTrans;
	private float rotatePowFront;
	private float rotatePowBack;
	private float parentTransLocalEulerAnglesZ;
	#endregion

	#region FUNCTIONS
	private void Update()
	{
		// parentTrans is set only by Activate, so the object does nothing before its first
		// activation.
		if (parentTrans != null)
		{
			rotatePowFront += ROTATE_POWER_FRONT * Time.deltaTime;
			rotatePowBack += ROTATE_POWER_BACK * Time.deltaTime;
			parentTransLocalEulerAnglesZ = parentTrans.localEulerAngles.z;

			// Subtracting the parent's z rotation cancels the parent's spin. For example, with the
			// parent at 90° and one second elapsed, the front ring's local angle is -90 + 250 =
			// 160, so it turns at 250°/s regardless of the parent.
			portalFrontTrans.localEulerAngles = new Vector3(0, 0, -parentTransLocalEulerAnglesZ + rotatePowFront);
			portalBackTrans.localEulerAngles = new Vector3(0, 0, -parentTransLocalEulerAnglesZ + rotatePowBack);
			// The claw only counter-rotates, so it keeps a fixed orientation while the parent
			// turns.
			clawTrans.localEulerAngles = new Vector3(0, 0, -parentTransLocalEulerAnglesZ);
		}
	}

	public void Activate(float _scale = 1)
	{
		//Add count to pool manager.
		PoolManager.Instance.AddThirdEyePortalCount(1);

		transform.localPosition = Vector3.zero;
		transform.localEulerAngles = Vector3.zero;
		transform.localScale = Vector3.one * _scale;

		clawAni.ResetFrame();
		clawAni.SetPlaying(false);
		// The claw starts hidden and stopped until CallClawAni shows it and plays it from its
		// first frame.
		clawAni.GetSpriteRenderer().enabled = false;

		rotatePowFront = 0;
		rotatePowBack = 0;
		parentTrans = transform.parent;
	}

	public void CallDestroy()
	{
		PoolManager.Instance.AddThirdEyePortalCount(-1);
		PoolDestroySelf();
	}

	public void CallClawAni()
	{
		clawAni.ResetFrame();
		clawAni.SetPlaying(true);
		clawAni.GetSpriteRenderer().enabled = true;
	}

	protected void PoolDestroySelf()
	{
		prefabPoolBehaviour.Unspawn();
	}
	#endregion
}
