using UnityEngine;

/// <summary>
/// Wraps one ParticleSystem so callers can change emission, colour, shape and speed without
/// touching its modules.
/// </summary>
public class ParticleMaterialEditController : MonoBehaviour
{
    protected ParticleSystem particleSys = null;
    /// <summary>
    /// Module structs are handles to the live system, so setting their properties changes the
    /// particle system itself.
    /// </summary>
    protected ParticleSystem.MainModule particleMain;
    protected ParticleSystem.ShapeModule particleShape;
    protected ParticleSystem.VelocityOverLifetimeModule particleVelocityOverTime;
    protected ParticleSystemRenderer particleSysRenderer = null;
    protected Transform trans = null;

    /// <summary>
    /// Get neccessary variables
    /// </summary>
    protected virtual void Awake()
    {
        trans = transform;

        particleSys = GetComponent<ParticleSystem>();
        // Needs a ParticleSystem and a ParticleSystemRenderer on this object.
        particleSysRenderer = particleSys.GetComponent<ParticleSystemRenderer>();

        particleMain = particleSys.main;
        particleShape = particleSys.shape;
        particleVelocityOverTime = particleSys.velocityOverLifetime;
    }

    /// <summary>
    /// Emit a certain amount of particles
    /// </summary>
    /// <param name="_amount"></param>
    public void EmitParticle(int _amount)
    {
        particleSys.Emit(_amount);
    }

    /// <summary>
    /// Emit a certain amount of particles with a set emit params
    /// </summary>
    /// <param name="_emitParams"></param>
    /// <param name="_amount"></param>
    public void EmitParticle(ParticleSystem.EmitParams _emitParams, int _amount)
    {
        particleSys.Emit(_emitParams, _amount);
    }

    /// <summary>
    /// Emit a certain amount of particles with a set rotation
    /// </summary>
    /// <param name="_amount"></param>
    /// <param name="_rotation"></param>
    /// <param name="_pos"></param>
    public void EmitParticle(int _amount, float _rotation, Vector2 _pos)
    {
        // Shape position and start rotation stay set for all later emissions until changed again.
        particleShape.position = _pos;
        particleMain.startRotationX = _rotation;
        particleMain.startRotationZ = _rotation;
        EmitParticle(_amount);
    }

    /// <summary>
    /// Play the particle system
    /// </summary>
    public void PlayParticle()
    {
        particleSys.Play();
    }

    /// <summary>
    /// Stop the particle immediately
    /// </summary>
    /// <param name="_particleSystemStopBehav"></param>
    public void StopParticle(ParticleSystemStopBehavior _particleSystemStopBehav)
    {
        // false means child particle systems are not stopped.
        particleSys.Stop(false, _particleSystemStopBehav);
    }

    /// <summary>
    /// Speed the particles up
    /// </summary>
    /// <param name="_speedMultiplier"></param>
    public void SpeedUpParticles(float _speedMultiplier)
    {
        // Multiplies onto the current value, so repeated calls compound; ResetParticleSpeed sets
        // it back to 1.
        particleVelocityOverTime.speedModifierMultiplier *= _speedMultiplier;
    }

    /// <summary>
    /// Return the particle speed back to normal
    /// </summary>
    public void ResetParticleSpeed()
    {
        particleVelocityOverTime.speedModifierMultiplier = 1.0f;
    }

    /// <summary>
    /// Set the position relative to the parent
    /// </summary>
    /// <param name="_pos"></param>
    public void SetLocalPosition(Vector2 _pos)
    {
        trans.localPosition = _pos;
    }

    /// <summary>
    /// Set the local scale
    /// </summary>
    /// <param name="_scale"></param>
    public void SetLocalScale(Vector2 _scale)
    {
        trans.localScale = _scale;
    }

    /// <summary>
    /// Set the particle system's material
    /// </summary>
    /// <param name="_mat"></param>
    public void SetParticleSystemMaterial(Material _mat)
    {
        // sharedMaterial is changed for every renderer using that material asset.
        particleSysRenderer.sharedMaterial = _mat;
    }

    /// <summary>
    /// Set particles' colour
    /// </summary>
    /// <param name="_color"></param>
    public void SetParticleSystemColor(Color _color)
    {
        particleMain.startColor = _color;
    }

    /// <summary>
    /// set the particle system's radius of spawning
    /// </summary>
    /// <param name="_radius"></param>
    public void SetParticleSystemRadius(float _radius)
    {
        particleShape.radius = _radius;
    }

    /// <summary>
    /// Special version just for transform
    /// </summary>
    /// <returns></returns>
    public Transform GetTransform() { return trans; }

    /// <summary>
    /// return if the particle is playing
    /// </summary>
    /// <returns></returns>
    public bool GetIsPlaying() { return particleSys.isPlaying; }
}
