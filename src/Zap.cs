/*
 * Zap: a short snap animation, then one ZapOrb sent from the hand to the tracked target and a
 * return to main after a short recovery. Firing spends one charge from ZeriBehaviour, and the orb
 * is created only on the server. On exit the state removes the ZeriBehaviour.zap override from the
 * primary slot, with the behaviour as its source.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using RoR2;
using EntityStates;
using RoR2.Orbs;

namespace Zeri
{
    internal class Zap : BaseZeriState
    {
        private float baseDuration = 0.25f;
        private float baseEndDuration = 0.15f;
        private float duration;
        private float endDuration;
        private bool hasFired;
        private float damageCoefficient = 3.4f;
        public override void OnEnter()
        {
            base.OnEnter();
            duration = baseDuration/attackSpeedStat;
            endDuration = baseEndDuration/attackSpeedStat;
            // RangeInt(0,3) supplies the index of the Snap clip.
            PlayAnimation("Gesture, Override", "Snap" + RoR2Application.rng.RangeInt(0,3).ToString(), "M1", duration);
            this.FindModelChild("zapMuzzleFlash").GetComponent<ParticleSystem>().Play(true);
        }
        public override void FixedUpdate()
        {
            base.FixedUpdate();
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
            // With no target, the authority returns to main without spending a charge or creating
            // an orb.
            if (!target && base.isAuthority) {
                this.outer.SetNextStateToMain();
            } else {
            // One charge is spent per zap that reaches this branch.
            behaviour.RemoveCharge(1);
            AkSoundEngine.PostEvent(Sounds.Play_Zeri_Zap_Cast, base.gameObject);
            // The hit sound is posted on the target at cast time, not when the orb arrives.
            AkSoundEngine.PostEvent(Sounds.Play_Zeri_Zap_Hit, target.gameObject);
            var tip = FindModelChild("handMuzzle");
            if (NetworkServer.active) {
            // The orb starts at the handMuzzle child. It deals 3.4x damage with ignite and block
            // bypass, and its range is 20.
            ZapOrb orb = new ZapOrb();
            orb.startTransform = tip;
            orb.origin = tip.position;
            orb.isCrit = RollCrit();
            orb.bouncesRemaining =  0;
            orb.damageValue = damageStat * this.damageCoefficient;
            orb.bouncedObjects = new List<HealthComponent>() { target.healthComponent };
            orb.teamIndex = base.teamComponent.teamIndex;
            orb.attacker = base.gameObject;
            orb.procChainMask = default(ProcChainMask);
            orb.procCoefficient = 1f;
            orb.damageColorIndex = DamageColorIndex.WeakPoint;
            orb.damageType = DamageType.IgniteOnHit | DamageType.BypassBlock;
            orb.range = 20;
            orb.target =target;
            OrbManager.instance.AddOrb(orb);
           

            }}
        }
        public override void OnExit()
        {
            // hasFired is set before Fire runs, so the override is removed even when Fire found no
            // target; an exit during the wind-up leaves it in place.
            if (hasFired && behaviour) {
                skillLocator.primary.UnsetSkillOverride(behaviour, ZeriBehaviour.zap, GenericSkill.SkillOverridePriority.Contextual);
            }
            base.OnExit();
        }
        public override InterruptPriority GetMinimumInterruptPriority()
        {
            return InterruptPriority.Skill;
        }
    }
}
