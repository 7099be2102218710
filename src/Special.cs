/*
 * Ult state. On entry it swaps the hair models for their ult versions, plays the cast animation
 * and sound, and on the server grants the 8 s ult buff that the other states read. After 0.3 s it
 * fires a one-time blast around the feet. The state then lasts until the buff is gone, and OnExit
 * restores the models and ends the loop sound.
 */
using UnityEngine;
using UnityEngine.Networking;
using RoR2;
using EntityStates;
using RoR2.Orbs;
namespace Zeri
{
    internal class Special : BaseSkillState
    {
        private float blastDelay = 0.3f;
        private float blastDamageCoefficient = 7f;
        private bool hasFired;
        private ChildLocator childLocator;
        private GameObject hair;
        private GameObject ultHair;
        private GameObject ultEffect;
        private uint ID;
        public override void OnEnter()
        {
            base.OnEnter();
            childLocator = GetModelChildLocator();
            hair = childLocator.FindChild("hair").gameObject;
            ultHair = childLocator.FindChild("ultHair").gameObject;
            ultEffect = childLocator.FindChild("ultEffect").gameObject;
            hair.SetActive(false);
            ultHair.SetActive(true);
            ultEffect.SetActive(true);
            PlayAnimation("FullBody, Override", "Special", "Special", 0.25f);
            AkSoundEngine.PostEvent(Sounds.Play_Zeri_R_Cast, base.gameObject);
            // Only the server adds the timed buff; the exit check in FixedUpdate waits for it to
            // be gone.
            if (NetworkServer.active) {
                characterBody.AddTimedBuff(Prefabs.ult, 8f);
            }
        }
        public override void FixedUpdate()
        {
            base.FixedUpdate();
            if(fixedAge >= blastDelay && !hasFired) {
                hasFired=true;
                // The playing ID is kept so that OnExit can stop this loop.
                ID = AkSoundEngine.PostEvent(Sounds.Play_Zeri_R_Buff_Loop, base.gameObject);
                // An effect scale of 18 matches the blast radius below.
                EffectManager.SpawnEffect(Prefabs.ultExplosion, new EffectData{origin = characterBody.footPosition, scale=18}, false);
                if(isAuthority) {
                    // With no falloff, every target within 18 units of the feet takes the full 7x
                    // damage at proc coefficient 1, and NeverHitSelf keeps the caster out of it.
                    new BlastAttack {
                        attacker=gameObject,
                        baseDamage = damageStat * blastDamageCoefficient,
                        baseForce= 12000,
                        crit = RollCrit(),
                        damageType=DamageType.SlowOnHit,
                        falloffModel=BlastAttack.FalloffModel.None,
                        procCoefficient=1,
                        radius=18,
                        position=characterBody.footPosition,
                        attackerFiltering=AttackerFiltering.NeverHitSelf,
                        impactEffect= EffectCatalog.FindEffectIndexFromPrefab(Prefabs.zapImpact),
                        teamIndex = teamComponent.teamIndex,
                    }.Fire();
                }
            }
            // Exits only after 8 s and once no ult buff remains, so the state lasts as long as the
            // buff does.
            if(fixedAge >8 && !characterBody.HasBuff(Prefabs.ult)) {
                if (isAuthority) {
                    outer.SetNextStateToMain();
                }
            }
        }
        public override void OnExit()
        {
            // Stopping by ID ends only the loop started at the blast. The model swaps below undo
            // those made in OnEnter.
            AkSoundEngine.StopPlayingID(ID);
            AkSoundEngine.PostEvent(Sounds.Play_Zeri_R_Buff_End, base.gameObject);
            hair.SetActive(true);
            ultHair.SetActive(false);
            ultEffect.SetActive(false);

            base.OnExit();
        }
        public override InterruptPriority GetMinimumInterruptPriority()
        {
            // Vehicle ranks above Skill, PrioritySkill, Pain, Stun and Frozen in
            // InterruptPriority, so none of those can end the ult early.
            return InterruptPriority.Vehicle;
        }
    }
}
