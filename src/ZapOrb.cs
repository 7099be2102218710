/*
 * Chain damage as an orb. Begin fixes each hop's travel time and spawns the effect, and OnArrival
 * damages the target and queues the next hop with OrbManager. Each next orb copies damage, crit,
 * team, attacker, proc and range, starts at the target just hit and has one bounce fewer, so
 * bouncesRemaining 2 damages at most three targets. Every hop shares the same bouncedObjects list.
 * The chain ends when no bounces remain or PickNextTarget finds nothing.
 */
using RoR2;
using RoR2.Orbs;
using UnityEngine;

namespace Zeri
{
    /// <summary>
    /// A lightning orb that shows the Zap effect from startTransform and, on arrival, hits the target
    /// and bounces on as another ZapOrb while bounces remain.
    /// </summary>
    internal class ZapOrb : LightningOrb
    {
        public Transform startTransform;

        public override void Begin()
        {
            // The hop time is fixed, whatever the distance.
            duration = 0.1f;
            GameObject effect = Object.Instantiate(Prefabs.zapOrbEffect, origin, Quaternion.identity);
            effect.GetComponent<OrbEffectParent>().startTransform = startTransform;
            // With no target the effect gets a null target transform.
            effect.GetComponent<OrbEffect>().targetTransform = target ? target.transform : null;
        }

        public override void OnArrival()
        {
            // A target lost in flight ends the chain with no damage and no bounce.
            if (!target) return;
            // A target with no health component takes no damage but can still bounce on.
            if (target.healthComponent)
            {
                target.healthComponent.TakeDamage(new DamageInfo
                {
                    damage = damageValue,
                    attacker = attacker,
                    inflictor = inflictor,
                    crit = isCrit,
                    procChainMask = procChainMask,
                    procCoefficient = procCoefficient,
                    position = target.transform.position,
                    damageColorIndex = damageColorIndex,
                    damageType = damageType
                });
            }

            if (bouncesRemaining > 0)
            {
                ZapOrb orb = new ZapOrb
                {
                    origin = target.transform.position,
                    damageValue = damageValue,
                    isCrit = isCrit,
                    bouncesRemaining = bouncesRemaining - 1,
                    teamIndex = teamIndex,
                    attacker = attacker,
                    inflictor = inflictor,
                    bouncedObjects = bouncedObjects,
                    procChainMask = procChainMask,
                    procCoefficient = procCoefficient,
                    damageColorIndex = damageColorIndex,
                    damageType = damageType,
                    range = range,
                };
                // The next target is sought from the position of the target just hit; if none is
                // found, the orb is dropped and the chain stops.
                orb.target = orb.PickNextTarget(orb.origin);
                if (orb.target)
                {
                    OrbManager.instance.AddOrb(orb);
                }
            }
        }
    }
}
