/*
 * Raft wood drop that drifts with the wind each physics step once Activate sets its setup flag.
 */
using Mirror;
using UnityEngine;

public class PickupRaftWoodController : PickupDropController
{
    public override void Activate()
    {
        base.Activate();
        setup = true;
    }

    protected override void FixedUpdate()
    {
        base.FixedUpdate();

        if (setup)
            MoveWithWind();
    }
}
