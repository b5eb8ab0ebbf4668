using Mirror;
using UnityEngine;

public class PickupHeartController : PickupDropController
{
    public override void Activate()
    {
        // base.Activate runs first so setup turns on only after all values are reset.
        base.Activate();
        setup = true;
    }

    protected override void FixedUpdate()
    {
        base.FixedUpdate();

        if (setup)
            MoveWithWind();
    }

    /*
     * Hearts can only be magnetized in the water, land magnet would be annoying while trying to refill health.
     */
    protected override void MagnetLogic()
    {
        // Stopping the force here also zeroes any leftover magnet velocity when the heart lands.
        if (groundState != GroundState.Water)
        {
            StopMagnetForce();
            return;
        }
        else
            base.MagnetLogic();
    }
}
