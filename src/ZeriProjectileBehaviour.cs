/*
 * Turns a projectile's impact on a non-HurtBox collider into an instant 180-unit bullet fired
 * forward from the impact point. It also spawns a beam tracer from that point to the bullet's full
 * reach.
 */
using RoR2;
using RoR2.Orbs;
using RoR2.Projectile;
using UnityEngine;

namespace Zeri
{
    internal class ZeriProjectileBehaviour : MonoBehaviour, IProjectileImpactBehavior
    {
        private ProjectileController projectileController;
        private ProjectileDamage projectileDamage;

        private void Awake()
        {
            projectileController = GetComponent<ProjectileController>();
            projectileDamage = GetComponent<ProjectileDamage>();
        }

        public void OnProjectileImpact(ProjectileImpactInfo impactInfo)
        {
            Collider collider = impactInfo.collider;
            // Colliders carrying a HurtBox are ignored, so only colliders without one trigger the
            // shot.
            if (collider && !collider.GetComponent<HurtBox>())
            {
                float distance = 180f;

                // An owner that has died or gone leaves no attacker: no bullet, only the tracer.
                CharacterBody attacker = projectileController.owner ? projectileController.owner.GetComponent<CharacterBody>() : null;
                // Only the owner with effective authority fires the bullet, so it is fired once
                // rather than on every client.
                if (attacker && attacker.hasEffectiveAuthority)
                {
                    new BulletAttack
                    {
                        // A stopper mask of 0 lets no layer stop the bullet, so it travels the
                        // full distance.
                        stopperMask = 0,
                        maxDistance = distance,

                        owner = attacker.gameObject,
                        weapon = attacker.gameObject,

                        origin = transform.position,
                        aimVector = transform.forward,
                        minSpread = 0f,
                        maxSpread = 0f,
                        bulletCount = 1,
                        damage = attacker ? attacker.damage * 3.6f : projectileDamage.damage,
                        force = 1550f,

                        tracerEffectPrefab = null,
                        muzzleName = "gunMuzzle",
                        hitEffectPrefab = Prefabs.Load<GameObject>("RoR2/Base/Common/VFX/OmniImpactVFX.prefab"),

                        isCrit = true,
                        radius = 2.5f,
                        procCoefficient = 1f,
                        smartCollision = true,
                        damageType = DamageType.SlowOnHit
                    }.Fire();
                }

                // The tracer always spans the full 180 units, whatever the bullet hits.
                EffectData effect = new EffectData
                {
                    origin = transform.position + transform.forward * distance,
                    start = transform.position,
                };
                // Passing false spawns the effect only on the local machine; every client that
                // runs the impact spawns its own.
                EffectManager.SpawnEffect(Prefabs.beamTracer, effect, false);
            }
        }
    }
}
