/*
 * Loads the plugin through Game.Load and checks what it registered, using R2API's ContentAddition
 * lists and RoR2's Language table. The checks cover the survivor, its body and master prefabs, the
 * four skill slots, the passive and Zap names, and the Ult state machine. They also cover the
 * display and the single skin, plus each listed entity state, buff, effect, projectile and orb
 * type.
 */
using System.Linq;
using R2API;
using RoR2;
using Xunit;

namespace Zeri.Tests
{
    public class PluginTests
    {
        [Fact]
        public void AwakeRegistersTheSurvivorWithItsBodySkillsAndContent()
        {
            Game.Load();
            // Single fails if ZERI_NAME is registered zero times or more than once.
            SurvivorDef survivor = ContentAddition.survivorDefs.Single(s => s.cachedName == "ZERI_NAME");
            Assert.Same(MainPlugin.characterPrefab, survivor.bodyPrefab);
            Assert.Contains(MainPlugin.characterPrefab, ContentAddition.bodyPrefabs);
            Assert.Contains(ContentAddition.masterPrefabs, m => m.GetComponent<CharacterMaster>().bodyPrefab == MainPlugin.characterPrefab);

            SkillLocator skills = MainPlugin.characterPrefab.GetComponent<SkillLocator>();
            Assert.Equal("Living Battery", Language.GetString(skills.passiveSkill.skillNameToken));
            GenericSkill[] slots = { skills.primary, skills.secondary, skills.utility, skills.special };
            // The slots in primary, secondary, utility, special order must match the order of the
            // GenericSkill components on the prefab.
            Assert.Equal(slots, MainPlugin.characterPrefab.GetComponents<GenericSkill>());
            Assert.Equal(new[] { "Burst Fire", "Ultrashock Laser", "Spark Surge", "Lightning Crash" }, slots.Select(s => Language.GetString(s.defaultSkillDef.skillNameToken)));
            Assert.All(slots, s => Assert.Contains(s.defaultSkillDef, ContentAddition.skillDefs));
            Assert.Equal("Zap", Language.GetString(ZeriBehaviour.zap.skillNameToken));
            // A state machine with the custom name Ult must exist on the body prefab.
            Assert.NotNull(EntityStateMachine.FindByCustomName(MainPlugin.characterPrefab, "Ult"));

            Assert.Equal("ZeriDisplay", survivor.displayPrefab.name);
            Assert.NotNull(survivor.displayPrefab.GetComponentInChildren<CharacterModel>());
            var model = MainPlugin.characterPrefab.GetComponent<ModelLocator>().modelTransform;
            Assert.Equal("ZERIBODY_DEFAULT_SKIN_NAME", model.GetComponent<ModelSkinController>().skins.Single().nameToken);

            Assert.All(new[] { typeof(CharacterMain), typeof(Primary), typeof(Zap), typeof(Secondary), typeof(Utility), typeof(UtilityEnd), typeof(Special) },
                t => Assert.Contains(t, ContentAddition.entityStateTypes));
            Assert.All(new[] { Prefabs.haste, Prefabs.dash, Prefabs.ult }, b => Assert.Contains(b, ContentAddition.buffDefs));
            Assert.All(new[] { Prefabs.ultExplosion, Prefabs.zapOrbEffect, Prefabs.beamTracer, Prefabs.tracer, Prefabs.tracerEmp, Prefabs.shotHitEffect, Prefabs.chainImpact },
                e => Assert.Contains(e, ContentAddition.effectPrefabs));
            Assert.Contains(Prefabs.projectile, ContentAddition.projectilePrefabs);
            // ZapOrb must be registered with OrbAPI.
            Assert.Contains(typeof(ZapOrb), OrbAPI.orbTypes);
        }
    }
}
