/*
 * Tutorial dummy enemy that enters the Spawn state on each activation, pushes its current state to
 * its animator every frame, and ignores hits while spawning.
 */
using UnityEngine;

public class TutorialDummyEnemyController : EnemyController
{
    #region VARIABLES
    [Header("References")]
    [SerializeField] private DummyEnemyState dummyState;
    [SerializeField] private DummyAnimatorController dummyAni;
    #endregion

    #region GETTERS

    #endregion

    #region METHODS

    public override void Activate()
    {
        base.Activate();
        SetDummyState(DummyEnemyState.Spawn);
    }

    public void SetDummyState(DummyEnemyState _dummyState)
    {
        dummyState = _dummyState;
    }

    protected override void Update()
    {
        base.Update();

        dummyAni.SetAniState(dummyState);
    }

    public override float Hurt(Collider2D _other)
    {
        if (dummyState == DummyEnemyState.Spawn)
        {
            // Returning 0 skips base.Hurt entirely, so SetDummyState must move the dummy out of
            // Spawn before it can take damage.
            return 0;
        }

        return base.Hurt(_other);
    }
    #endregion
}
