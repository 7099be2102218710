/*
 * Hooks stat recalculation and damage handling for a character's haste and ult buffs. Stat
 * coefficients give move speed per haste stack and extra speeds under ult. After the normal hit is
 * applied, the damage hook checks for marker damage types from an attacker. If that attacker has
 * the ult buff, it steals shields and barrier on the death variant and sends a bouncing ZapOrb. It
 * also grants timed haste and ult buffs and executes low-health targets.
 */
using RoR2;
using R2API;
using EntityStates;
using RoR2.Projectile;
using System.Collections.Generic;
using UnityEngine.Networking;
using UnityEngine;
using RoR2.Skills;
using On.RoR2.UI;
using UnityEngine.UI;
using TMPro;
using RoR2.UI;
using RoR2.Orbs;

namespace Zeri
{
    internal class Hook
    {
        internal static void Hooks()
        {
            RecalculateStatsAPI.GetStatCoefficients += RecalculateStatsAPI_GetStatCoefficients;

            On.RoR2.HealthComponent.TakeDamage += HealthComponent_TakeDamage;
        }

        private static void RecalculateStatsAPI_GetStatCoefficients(CharacterBody sender, RecalculateStatsAPI.StatHookEventArgs args)
        {
            // Each haste stack adds 5% move speed, so 4 stacks add 20%.
            int count = sender.GetBuffCount(Prefabs.haste);
            if (count > 0)
            {
                args.moveSpeedMultAdd += 0.05f * count;
            }

            if (sender.HasBuff(Prefabs.ult))
            {
                args.attackSpeedMultAdd += 0.3f;
                args.moveSpeedMultAdd += 0.15f;
            }
        }

        private static void HealthComponent_TakeDamage(On.RoR2.HealthComponent.orig_TakeDamage orig, HealthComponent self, DamageInfo damageInfo)
        {
            orig(self, damageInfo);

            // Both flags require an exact match, so any extra damage type bit makes them false.
            bool executeDMGType = damageInfo.damageType == DamageType.IgniteOnHit;
            bool deathDamage = damageInfo.damageType == (DamageType.IgniteOnHit | DamageType.BypassBlock);

            // The first branch needs an attacker carrying ZeriBehaviour. The second accepts any
            // attacker, but skips damage whose proc chain already has Rings; the orb below adds
            // Rings to its own mask.
            if ((damageInfo.attacker && damageInfo.attacker.GetComponent<ZeriBehaviour>() && executeDMGType) || (deathDamage && damageInfo.attacker && !damageInfo.procChainMask.HasProc(ProcType.Rings)))
            {
                damageInfo.damageType &= ~DamageType.IgniteOnHit;

                CharacterBody body = damageInfo.attacker.GetComponent<CharacterBody>();
                if (body && body.HasBuff(Prefabs.ult))
                {
                    // The target's shield and barrier are moved to the living attacker as barrier,
                    // and the target's values are zeroed.
                    if (deathDamage && body.healthComponent && body.healthComponent.alive)
                    {
                        if (self.shield > 0)
                        {
                            body.healthComponent.AddBarrier(self.Networkshield);
                            self.Networkshield = 0;
                        }

                        if (self.barrier > 0)
                        {
                            body.healthComponent.AddBarrier(self.Networkbarrier);
                            self.Networkbarrier = 0;
                        }
                    }

                    // With 2 void magazines: 3 + 2 + (2 - 1) = 6 bounces, so a 60 damage hit gives
                    // each bounce 10.
                    int bounces = 3;
                    int magazineCount = body.inventory.GetItemCount(RoR2.DLC1Content.Items.EquipmentMagazineVoid);
                    if (magazineCount > 0)
                    {
                        bounces += 2 + (magazineCount - 1);
                    }

                    float dmg = damageInfo.damage / bounces;

                    ZapOrb orb = new ZapOrb
                    {
                        origin = damageInfo.position,
                        damageValue = dmg,
                        isCrit = damageInfo.crit,
                        bouncesRemaining = bounces,
                        teamIndex = body.teamComponent.teamIndex,
                        attacker = damageInfo.attacker,
                        bouncedObjects = new List<HealthComponent>() { self },
                        procChainMask = damageInfo.procChainMask,
                        procCoefficient = 0,
                        damageColorIndex = DamageColorIndex.Default,
                        range = 20,
                    };

                    orb.procChainMask.AddProc(ProcType.Rings);

                    // If no target is found, the orb is queued without one.
                    var target = orb.PickNextTarget(damageInfo.position);
                    if (target)
                    {
                        orb.target = target;
                    }

                    OrbManager.instance.AddOrb(orb);

                    // A crit repeats the grant three times, adding three haste stacks and
                    // refreshing ult.
                    int hasteCount = damageInfo.crit ? 3 : 1;
                    for (int i = 0; i < hasteCount; i++)
                    {
                        // Max haste stacks follow the attacker's level clamped to 4..99, so level
                        // 2 caps at 4 and level 10 at 10.
                        body.AddTimedBuff(Prefabs.haste, 4, (int)Mathf.Clamp(body.level, 4, 99));
                        body.AddTimedBuff(Prefabs.ult, 4);
                    }

                    // On death damage the target is killed at or below 15% combined health, e.g.
                    // 140 of 1000 gives 0.14.
                    if (deathDamage && (self.combinedHealth / self.fullCombinedHealth) <= 0.15f)
                    {
                        self.Suicide(damageInfo.attacker, damageInfo.attacker, DamageType.Generic);
                    }
                }
            }
        }
    }
}
