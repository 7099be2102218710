/*
 * Checks the hooks around the Overcharged (Prefabs.ult) and Hypercharged (Prefabs.haste) buffs
 * through a Game harness. Each test places enemies and sets buffs, items or charge on game.Body.
 * It then presses a skill, advances time, and reads per-enemy damage lists, health, barrier and
 * buff counts. Each test opens its own Game in a using declaration, so the harness is disposed
 * when the test method ends.
 */
using System.Linq;
using RoR2;
using UnityEngine;
using Xunit;

namespace Zeri.Tests
{
    public class HookTests
    {
        /// <summary>
        /// With no magazines, an Overcharged burst chains onto four neighbours, and one
        /// EquipmentMagazineVoid raises that to six. One more enemy than the chain count is
        /// spawned, and that last enemy must stay untouched.
        /// </summary>
        [Theory]
        [InlineData(0, 4)]
        [InlineData(1, 6)]
        public void OverchargedBurstFireRoundsChainOnAndStackHypercharged(int magazines, int chained)
        {
            using var game = new Game();
            HealthComponent hit = game.Enemy(new Vector3(0, 0, 10));
            // The neighbours stand 3 units apart along x at z = 10. For example, chained 4 spawns
            // five enemies at x = 3, 6, 9, 12 and 15.
            HealthComponent[] others = Enumerable.Range(1, chained + 1).Select(i => game.Enemy(new Vector3(3 * i, 0, 10))).ToArray();
            game.Body.inventory.GiveItem(DLC1Content.Items.EquipmentMagazineVoid, magazines);
            game.Body.AddTimedBuff(Prefabs.ult, 8);
            game.Press("primary");
            game.Run(1);
            Assert.Equal(3, game.Damage(hit).Length);
            foreach (HealthComponent other in others.Take(chained))
                Assert.All(game.Damage(other), d => Assert.Equal(11.2f / (chained - 1), d, 3));
            // The expected counts are three per linked enemy and zero for the extra one, for
            // example {3, 3, 3, 3, 0}.
            Assert.Equal(Enumerable.Repeat(3, chained).Append(0), others.Select(o => game.Damage(o).Length));
            // One Overcharged burst leaves three Hypercharged stacks on the player.
            Assert.Equal(3, game.Body.GetBuffCount(Prefabs.haste));
        }

        [Fact]
        public void OverchargedZapExecutesLowEnemiesAndStealsShieldAndBarrier()
        {
            using var game = new Game();
            HealthComponent enemy = game.Enemy(new Vector3(0, 0, 15));
            enemy.health = 100;
            enemy.shield = 20;
            enemy.barrier = 50;
            game.Body.AddTimedBuff(Prefabs.ult, 8);
            game.Behaviour.AddCharge(1);
            // One Step after AddCharge lets the primary turn into Zap before the press.
            game.Step();
            game.Press("primary");
            game.Run(1);
            Assert.False(enemy.alive);
            // The expected barrier is the enemy's 50 barrier less the zap's 40.8 (12 * 3.4), plus
            // its 20 shield, which gives 29.2.
            Assert.Equal(50 - 40.8f + 20, game.Body.healthComponent.barrier, 3);
        }

        [Fact]
        public void ZapWithoutOverchargedNeitherChainsNorExecutes()
        {
            using var game = new Game();
            HealthComponent enemy = game.Enemy(new Vector3(0, 0, 15)), other = game.Enemy(new Vector3(3, 0, 15));
            enemy.health = 100;
            game.Behaviour.AddCharge(1);
            game.Step();
            game.Press("primary");
            game.Run(1);
            // Health goes from 100 to 59.2, so the zap deals plain damage with no execute.
            Assert.Equal(100 - 40.8f, enemy.health, 3);
            Assert.Empty(game.Damage(other));
        }

        [Fact]
        public void AKillingHitThatIsItselfAChainHitStartsNoChain()
        {
            using var game = new Game();
            HealthComponent enemy = game.Enemy(new Vector3(0, 0, 15)), other = game.Enemy(new Vector3(3, 0, 15));
            game.Body.AddTimedBuff(Prefabs.ult, 8);
            // The hit carries ProcType.Rings in its procChainMask. Even with Overcharged active,
            // the neighbour 3 units away must take no damage.
            var damageInfo = new DamageInfo { damage = 10, attacker = game.player, damageType = DamageType.IgniteOnHit | DamageType.BypassBlock };
            damageInfo.procChainMask.AddProc(ProcType.Rings);
            enemy.TakeDamage(damageInfo);
            game.Run(1);
            Assert.Empty(game.Damage(other));
        }

        [Theory]
        [InlineData(1, 4)]
        [InlineData(6, 6)]
        public void HyperchargedStacksThreeOnACritUpToTheLevelButAtLeastFour(float level, int cap)
        {
            using var game = new Game();
            game.Enemy(new Vector3(0, 0, 10));
            game.Body.level = level;
            game.Body.baseCrit = 100;
            // RecalculateStats runs after level and baseCrit change, so the body's crit and level
            // take effect before the burst.
            game.Body.RecalculateStats();
            game.Body.AddTimedBuff(Prefabs.ult, 8);
            game.Press("primary");
            game.Run(1);
            Assert.Equal(cap, game.Body.GetBuffCount(Prefabs.haste));
        }

        [Fact]
        public void StatHooksSpeedUpHyperchargedAndOverchargedBodies()
        {
            using var game = new Game();
            game.Body.AddTimedBuff(Prefabs.haste, 4, 4);
            game.Body.AddTimedBuff(Prefabs.haste, 4, 4);
            game.Body.AddTimedBuff(Prefabs.ult, 8);
            // This uses two Hypercharged stacks (maxStacks 4) plus Overcharged. Base speed 7 times
            // 1 + 0.1 + 0.15 gives 8.75, and the Lightning Crash test shows that the 0.15 comes
            // from Overcharged alone.
            Assert.Equal(7 * (1 + 0.1f + 0.15f), game.Body.moveSpeed, 3);
            Assert.Equal(1.3f, game.Body.attackSpeed, 3);
        }
    }
}
