// Stand-in for Unity's ParticleSystem and its modules (handles onto the system, so stored copies change it), ParticleSystemRenderer: values held, nothing simulated.
namespace UnityEngine
{
    public enum ParticleSystemStopBehavior { StopEmittingAndClear, StopEmitting }

    public class ParticleSystemRenderer : Renderer { }

    public sealed class ParticleSystem : Component
    {
        MinMaxGradient startColor = Color.white;
        MinMaxCurve startRotationX, startRotationZ, rateOverTime = 10f, speedModifier = 1f;
        Vector3 shapePosition; float shapeRadius = 1f;

        public bool isPlaying { get; private set; }
        public int particleCount { get; private set; }

        public MainModule main => new MainModule(this);
        public EmissionModule emission => new EmissionModule(this);
        public ShapeModule shape => new ShapeModule(this);
        public VelocityOverLifetimeModule velocityOverLifetime => new VelocityOverLifetimeModule(this);

        /// <summary>
        /// Play only sets the flag in this stub; Unity also starts emitting, so here particleCount
        /// never grows from playing.
        /// </summary>
        public void Play() => isPlaying = true;
        public void Stop() => Stop(true, ParticleSystemStopBehavior.StopEmitting);
        public void Stop(bool withChildren, ParticleSystemStopBehavior stopBehavior)
        {
            isPlaying = false;
            // With StopEmitting the count stays as it is in this stub, while in Unity the
            // remaining particles live out their lifetime and the count falls.
            if (stopBehavior == ParticleSystemStopBehavior.StopEmittingAndClear) particleCount = 0;
        }
        public void Emit(int count) => particleCount += count;
        /// <summary>
        /// The emit parameters are ignored in this stub; Unity applies them to the emitted
        /// particles.
        /// </summary>
        public void Emit(EmitParams emitParams, int count) => particleCount += count;

        public struct MinMaxCurve
        {
            public float constant { get; set; }
            public MinMaxCurve(float constant) { this.constant = constant; }
            public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve(constant);
        }

        public struct MinMaxGradient
        {
            public Color color { get; set; }
            public MinMaxGradient(Color color) { this.color = color; }
            public static implicit operator MinMaxGradient(Color color) => new MinMaxGradient(color);
        }

        public struct MainModule
        {
            readonly ParticleSystem ps;
            internal MainModule(ParticleSystem ps) { this.ps = ps; }
            public MinMaxGradient startColor { get => ps.startColor; set => ps.startColor = value; }
            public MinMaxCurve startRotationX { get => ps.startRotationX; set => ps.startRotationX = value; }
            public MinMaxCurve startRotationZ { get => ps.startRotationZ; set => ps.startRotationZ = value; }
        }

        public struct EmissionModule
        {
            readonly ParticleSystem ps;
            internal EmissionModule(ParticleSystem ps) { this.ps = ps; }
            public MinMaxCurve rateOverTime { get => ps.rateOverTime; set => ps.rateOverTime = value; }
        }

        public struct ShapeModule
        {
            readonly ParticleSystem ps;
            internal ShapeModule(ParticleSystem ps) { this.ps = ps; }
            public Vector3 position { get => ps.shapePosition; set => ps.shapePosition = value; }
            public float radius { get => ps.shapeRadius; set => ps.shapeRadius = value; }
        }

        public struct VelocityOverLifetimeModule
        {
            readonly ParticleSystem ps;
            internal VelocityOverLifetimeModule(ParticleSystem ps) { this.ps = ps; }
            public MinMaxCurve speedModifier { get => ps.speedModifier; set => ps.speedModifier = value; }
            public float speedModifierMultiplier { get => ps.speedModifier.constant; set => ps.speedModifier = value; }
        }

        public struct EmitParams
        {
            public float rotation { get; set; }
        }

        public struct Particle
        {
            public float rotation { get; set; }
        }
    }
}
