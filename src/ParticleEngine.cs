/*
 * Emits particles for each effect, copying the effect's Shape object and parenting each copy to
 * this engine. Nothing happens until StartEngine, which resets the clock and the per-effect
 * emitted counts. Each Update then emits enough particles for every enabled effect to reach Rate
 * times elapsed emit time. It ages, accelerates, moves and spins each live particle, and destroys
 * those past LifeSpan. Scale, tint and alpha are interpolated from start to final values by age
 * over LifeSpan.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Emits copies of each effect's Shape sprite from this object's position, moves, spins, scales and
/// tints them over their life span, then removes them.
/// </summary>
public class ParticleEngine : MonoBehaviour
{
    public class ParticleEffect
    {
        public bool isEnabled;
        public EmitterType Emitter;

        // Seconds after StartEngine when emitting stops; -1 emits for ever.
        public float EmitStop;
        // Particles a second.
        public float Rate;
        /// <summary>
        /// Seconds a particle lives; at 0 or less a particle is shown at its final look and removed
        /// on the next Update.
        /// </summary>
        public float LifeSpan;

        public Vector3 Direction;
        public Vector3 DirectionVariation;
        /// <summary>
        /// Base speed, varied by up to SpeedVariation either way; the direction is normalized
        /// first, so only these values set the magnitude.
        /// </summary>
        public float Speed;
        public float SpeedVariation;
        /// <summary>
        /// Added to velocity every frame, in units per second squared.
        /// </summary>
        public Vector3 Acceleration;
        // Degrees a second, up to this much either way on each axis.
        public Vector3 SpinVariation;

        public float Scale;
        public float ScaleVariation;
        public float FinalScale;
        public float FinalScaleVariation;
        /// <summary>
        /// The alpha values replace the tint's own alpha, moving from Alpha to FinalAlpha over the
        /// life span.
        /// </summary>
        public float Alpha;
        public float FinalAlpha;
        public Color Tint = Color.white;
        public Color FinalTint = Color.white;

        public tk2dSprite Shape;
    }

    class Particle
    {
        public ParticleEffect Effect;
        public Transform Trans;
        public tk2dSprite Sprite;
        public Vector3 Velocity;
        public Vector3 Spin;
        public float StartScale;
        public float EndScale;
        public float Age;
    }

    public ParticleEffect[] Effects;

    bool isRunning;
    float runTime;
    /// <summary>
    /// Particles emitted so far for each effect, index-aligned with Effects; sized in StartEngine,
    /// so it matches the Effects length at that call.
    /// </summary>
    int[] emittedCounts;
    /// <summary>
    /// Live particles only, in emit order.
    /// </summary>
    List<Particle> particles = new List<Particle>();

    public void StartEngine()
    {
        isRunning = true;
        runTime = 0;
        emittedCounts = new int[Effects.Length];
    }

    void Update()
    {
        if (!isRunning)
            return;

        runTime += Time.deltaTime;

        for (int i = 0; i < Effects.Length; i++)
        {
            ParticleEffect effect = Effects[i];

            if (effect == null || !effect.isEnabled)
                continue;

            // Emitting is capped at EmitStop seconds, or unlimited when EmitStop is negative. With
            // Rate 10 and EmitStop 0.5, at runTime 0.23 due is floor(2.3) = 2, and no more than 5
            // are ever emitted.
            float emitTime = effect.EmitStop < 0 ? runTime : Mathf.Min(runTime, effect.EmitStop);
            int due = Mathf.FloorToInt(emitTime * effect.Rate);

            // Catching up to the count rather than emitting once per frame keeps the total
            // independent of frame rate. A long frame emits several particles at once, all at the
            // same spot.
            while (emittedCounts[i] < due)
            {
                Emit(effect);
                emittedCounts[i]++;
            }
        }

        // Walks backwards so RemoveAt does not skip the next particle.
        for (int i = particles.Count - 1; i >= 0; i--)
        {
            Particle p = particles[i];
            p.Age += Time.deltaTime;

            // A particle past its life span is destroyed before it would move.
            if (p.Age >= p.Effect.LifeSpan)
            {
                Destroy(p.Trans.gameObject);
                particles.RemoveAt(i);
                continue;
            }

            // Velocity is updated before position, so this frame's acceleration already moves the
            // particle.
            p.Velocity += p.Effect.Acceleration * Time.deltaTime;
            p.Trans.localPosition += p.Velocity * Time.deltaTime;
            p.Trans.localEulerAngles += p.Spin * Time.deltaTime;
            ShowAtAge(p);
        }
    }

    void Emit(ParticleEffect effect)
    {
        GameObject go = Instantiate(effect.Shape.gameObject) as GameObject;

        Particle p = new Particle();
        p.Effect = effect;
        p.Trans = go.transform;
        p.Sprite = go.GetComponent<tk2dSprite>();

        // Each axis is varied separately before normalizing: Direction (0, 1, 0) with variation
        // (0.5, 0, 0) tilts x by up to 0.5 either way.
        Vector3 direction = effect.Direction + Vary(effect.DirectionVariation);
        p.Velocity = direction.normalized * (effect.Speed + Random.Range(-effect.SpeedVariation, effect.SpeedVariation));
        p.Spin = Vary(effect.SpinVariation);
        // Start and end scales are clamped at 0, so variation never gives a negative scale.
        p.StartScale = Mathf.Max(0, effect.Scale + Random.Range(-effect.ScaleVariation, effect.ScaleVariation));
        p.EndScale = Mathf.Max(0, effect.FinalScale + Random.Range(-effect.FinalScaleVariation, effect.FinalScaleVariation));

        // Point, the only emitter kind: every particle starts at the engine's position.
        p.Trans.parent = transform;
        p.Trans.localPosition = Vector3.zero;
        p.Trans.localEulerAngles = Vector3.zero;

        // The particle is shown once at age 0, so its first frame already uses the start scale and
        // colour.
        ShowAtAge(p);
        particles.Add(p);
    }

    void ShowAtAge(Particle p)
    {
        // t runs from 0 to 1 over the life span: LifeSpan 2 at Age 0.5 gives t 0.25, a quarter of
        // the way from start to end scale.
        float t = p.Effect.LifeSpan > 0 ? p.Age / p.Effect.LifeSpan : 1;

        p.Trans.localScale = Vector3.one * Mathf.Lerp(p.StartScale, p.EndScale, t);

        Color color = Color.Lerp(p.Effect.Tint, p.Effect.FinalTint, t);
        color.a = Mathf.Lerp(p.Effect.Alpha, p.Effect.FinalAlpha, t);
        p.Sprite.color = color;
    }

    static Vector3 Vary(Vector3 range)
    {
        // Each axis is uniform in [-range, range] for that axis.
        return new Vector3(Random.Range(-range.x, range.x), Random.Range(-range.y, range.y), Random.Range(-range.z, range.z));
    }
}
