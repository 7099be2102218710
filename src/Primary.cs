/*
 * Primary fire: a burst of bullets spread over the start of the state, then a short recovery
 * before returning to main. OnEnter sets the shot count, per-shot damage and timing from attack
 * speed and the ult buff; FixedUpdate counts time and calls Fire once per shot. Only the authority
 * makes the BulletAttack, while the muzzle particles play on every instance running the state.
 * Across the burst the damage coefficients add up to 2.8 and the proc coefficients to 1.
 */
using UnityEngine;
using UnityEngine.Networking;
using RoR2;
using EntityStates;
using RoR2.Orbs;

namespace Zeri
{
    internal class Primary : BaseZeriState
    {
        private float baseDuration = 0.55f;
        private float baseEndDuration = 0.25f;

        private float duration;
        private float endDuration;
        private float fireStopwatch;
        private float shotCount = 7;
        private int shotsFired;
        private float fireTime = 0.7f;
        private float damageCoefficient;
        private ParticleSystem particles;
        public override void OnEnter()
        {
            base.OnEnter();

            // Under the ult, 3 heavier shots replace 7: 2.8/3 ≈ 0.93 damage coefficient each,
            // against 2.8/7 = 0.4.
            if (hasUlt) {
                shotCount = 3;
            }

            damageCoefficient = 2.8f/shotCount;
            behaviour.AddCharge(0.1f);
            // The ult adds 0.4 to attack speed for the firing window only: at attack speed 1,
            // 0.55/1.4 ≈ 0.39 s instead of 0.55 s. The recovery time gets no such bonus.
            duration = baseDuration/(attackSpeedStat+(hasUlt?0.4f:0));
            endDuration = baseEndDuration/attackSpeedStat;
            // The conditional picks between "PrimaryEmpowered" and the already joined string, so
            // the random clip index from RangeInt(0,2) is appended only to the plain "Primary"
            // name.
            PlayAnimation("Gesture, Override", hasDash ? "PrimaryEmpowered" : "Primary" + RoR2Application.rng.RangeInt(0,2).ToString(), "M1", duration);
            AkSoundEngine.PostEvent(hasUlt? Sounds.Play_Zeri_Q_Cast_Emp : Sounds.Play_Zeri_Q_Cast, base.gameObject);
            // The empowered muzzle flash is used under either buff.
            particles = this.FindModelChild(hasDash||hasUlt ? "muzzleFlashEmp": "muzzleFlash").GetComponent<ParticleSystem>();
        }
        public override void FixedUpdate()
        {
            base.FixedUpdate();
            // The stopwatch stops after duration, and shots are paced over the first 70% of it,
            // which leaves 30% of slack for the last ones.
            if (fixedAge <= duration) {
                fireStopwatch += UnityEngine.Time.fixedDeltaTime;
            }
            // Shots are evenly spread over the first 70% of the window: at 7 shots and 0.55 s, one
            // every 0.055 s, and no more than shotCount of them.
            if (fireStopwatch >= duration*fireTime/shotCount && shotsFired < shotCount) {
                // Resetting to zero instead of subtracting drops any overshoot, so at most one
                // shot fires per tick.
                fireStopwatch = 0;
                shotsFired++;
                Fire();
            }
           if (fixedAge >= duration+endDuration && base.isAuthority) {
                this.outer.SetNextStateToMain();
            }
        }
        private void Fire()
        {
            particles.Play(true);
            if (isAuthority) {
            float recoilAmount = 0.8f;
            base.AddRecoil(-1f * recoilAmount, -1.5f * recoilAmount, -0.25f * recoilAmount, 0.25f * recoilAmount);
            Ray aimRay = GetAimRay();
            // With dash, only world geometry stops the bullet, so it passes through enemies;
            // otherwise the first precise hurtbox stops it. The ult raises range from 40 to 50 and
            // radius from 0.12 to 0.17. The ignite damage type checks the buff again at fire time,
            // unlike hasUlt, which is read on entry.
            new BulletAttack {
                maxDistance=hasUlt?50:40,
                stopperMask = hasDash ? LayerIndex.world.mask : LayerIndex.entityPrecise.mask,
                owner = base.gameObject,
                weapon = base.gameObject,
                origin = aimRay.origin,
                aimVector = aimRay.direction,
                minSpread = 0f,
                maxSpread = 0.4f,
                bulletCount = 1,
                damage = damageStat * damageCoefficient,
                force = 155f,
                tracerEffectPrefab = (hasDash||hasUlt)?Prefabs.tracerEmp:Prefabs.tracer,
                muzzleName = "gunMuzzle",
                hitEffectPrefab = (hasDash||hasUlt)?Prefabs.shotHitEffectEmp:Prefabs.shotHitEffect,
                isCrit = RollCrit(),
                radius = hasUlt? 0.17f : 0.12f,
                procCoefficient = (1f/shotCount),
                smartCollision = true,
                damageType = base.characterBody.HasBuff(Prefabs.ult) ? DamageType.IgniteOnHit : DamageType.Generic,
            }.Fire();
            }
        }
        public override void OnExit()
        {
            base.OnExit();
        }
        public override InterruptPriority GetMinimumInterruptPriority()
        {
            return InterruptPriority.Skill;
        }
    }
}
