/*
 * Secondary: a wind-up of 0.55 s scaled by attack speed, one shot at its end, then 0.15 s of
 * recovery before returning to main. Fire picks either an instant piercing beam or a fast
 * projectile. Only the authority makes the attack itself, while recoil, particles, the beam effect
 * and the projectile sound run on every instance running the state.
 */
using UnityEngine;
using RoR2;
using RoR2.Orbs;
using EntityStates;
using RoR2.Projectile;

namespace Zeri
{
    internal class Secondary : BaseZeriState
    {
        private float baseDuration = 0.55f;
        private float baseEndDuration = 0.15f;
        private float duration;
        private float endDuration;
        private bool hasFired;
        private float damageCoefficient = 5f;
        public override void OnEnter()
        {
            base.OnEnter();
            duration = baseDuration/attackSpeedStat;
            endDuration = baseEndDuration/attackSpeedStat;
            PlayAnimation("Gesture, Override", hasDash ? "SecondaryDash" : "Secondary", "M1", duration);
            AkSoundEngine.PostEvent(Sounds.Play_Zeri_W_Cast, base.gameObject);
            this.FindModelChild("beamCastEffect").GetComponent<ParticleSystem>().Play(true);
        }
        public override void FixedUpdate()
        {
            base.FixedUpdate();
            // hasFired keeps this to one shot even though FixedUpdate goes on running through the
            // recovery.
            if (fixedAge >= duration && !hasFired) {
                hasFired = true;
                Fire();
            }
             if (fixedAge >= duration+endDuration && base.isAuthority) {
                this.outer.SetNextStateToMain();
            }

        }
        private void Fire()
        {
            float recoilAmount = 5f;
            base.AddRecoil(-1f * recoilAmount, -1.5f * recoilAmount, -0.25f * recoilAmount, 0.25f * recoilAmount);
            this.FindModelChild("beamEffect").GetComponent<ParticleSystem>().Play(true);
            // Serves both as the reach of the hit test and as the fixed visual length of the beam
            // effect, matching the 18 unit child offset in Prefabs.beamTracer.
            float maxTrack = 18;
            Ray aimRay = GetAimRay();
			float extraDistance = 0f;
			// A beam fires under the Spark Surge buff or when the adjusted aim ray hits something within 18
			// units, with the camera offset extraDistance added to that range; anything farther gets the
			// projectile.
			if (hasDash || Physics.Raycast(CameraRigController.ModifyAimRayIfApplicable(aimRay, base.gameObject, out extraDistance), out var hitInfo, maxTrack + extraDistance, LayerIndex.entityPrecise.mask | LayerIndex.world.mask))
			{
				// The hit test above uses the camera-adjusted ray, but both attacks fire along the
				// unadjusted aimRay.
				if (isAuthority) {
                    // stopperMask 0 lets nothing stop the bullet, so it hits everything within a
                    // 2.5 radius along 180 units, far past the 18 unit visual. It always crits and
                    // slows, and it draws no tracer of its own.
                    new BulletAttack {
                        stopperMask=0,
                        maxDistance=180,
                        owner = base.gameObject,
                        weapon = base.gameObject,
                        origin = aimRay.origin,
                        aimVector = aimRay.direction,
                        minSpread = 0f,
                        maxSpread = 0f,
                        bulletCount = 1,
                        damage= damageStat*damageCoefficient,
                        force= 1550,
                        muzzleName = "fingerMuzzle",
                        tracerEffectPrefab = null,
                        hitEffectPrefab = Prefabs.zapImpact,
                        isCrit = true,
                        radius = 2.5f,
                        procCoefficient = 1,
                        smartCollision = true,
                        damageType = DamageType.SlowOnHit,
                    }.Fire();
                }
                // The visual always spans from the ray origin to 18 units ahead, whatever the
                // bullet hit. With transmit false, each instance spawns its own copy.
                EffectData effectData = new EffectData
                {
                    origin = aimRay.origin+(aimRay.direction*maxTrack),
                    start = aimRay.origin,
                };
                EffectManager.SpawnEffect(Prefabs.beamTracer, effectData, false);
			} else {
                // The fire sound plays only on the projectile path; the beam's sound comes with
                // the registered beam effect.
                AkSoundEngine.PostEvent(Sounds.Play_Zeri_W_Fire, base.gameObject);
              if(isAuthority) {
					FireProjectileInfo fireProjectileInfo = default(FireProjectileInfo);
					fireProjectileInfo.crit = RollCrit();
					// Reads characterBody.damage, where the beam reads damageStat; both are
					// multiplied by the same coefficient of 5.
					fireProjectileInfo.damage = base.characterBody.damage * damageCoefficient;
					fireProjectileInfo.damageTypeOverride = DamageType.Generic;
					fireProjectileInfo.damageColorIndex = DamageColorIndex.Default;
					fireProjectileInfo.force = 500;
					fireProjectileInfo.owner = base.gameObject;
					fireProjectileInfo.position = aimRay.origin;
					fireProjectileInfo.procChainMask = default(ProcChainMask);
					fireProjectileInfo.projectilePrefab = Prefabs.projectile;
					fireProjectileInfo.rotation = Quaternion.LookRotation(aimRay.direction);
					fireProjectileInfo.useFuseOverride = false;
					// The speed override of 180 replaces the speed of the cloned windblade
					// projectile.
					fireProjectileInfo.useSpeedOverride = true;
                    fireProjectileInfo.speedOverride = 180;
					fireProjectileInfo.target = null;
					ProjectileManager.instance.FireProjectile(fireProjectileInfo);
              }
            }
        }
        public override void OnExit()
        {
            base.OnExit();
        }
        public override InterruptPriority GetMinimumInterruptPriority()
        {
            // PrioritySkill ranks above Primary's Skill, so the primary cannot cut this cast
            // short.
            return InterruptPriority.PrioritySkill;
        }
    }
}
