/*
 * Base for the skill states: OnEnter reads the dash and ult buffs, the animator, the ZeriBehaviour
 * component and its current tracking target before any subclass code runs.
 */
using EntityStates;
using RoR2;
using UnityEngine;
namespace Zeri
{
    internal class BaseZeriState : BaseSkillState {
        public ZeriBehaviour behaviour;
        public HurtBox target;
        public Animator animator;
        public bool hasDash;
        public bool hasUlt;
        public override void OnEnter() {
            base.OnEnter();
            // These flags are read once on entry, so a buff gained or lost later in the state does
            // not change them.
            hasUlt = base.characterBody.HasBuff(Prefabs.ult);
            hasDash = base.characterBody.HasBuff(Prefabs.dash);
            this.animator = GetModelAnimator();
            this.behaviour = GetComponent<ZeriBehaviour>();
            this.target = behaviour.trackingTarget;
        }
    }
}
