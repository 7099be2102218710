/*
 * Checks each active skill's numbers through the Game harness, with enemies placed along z in
 * front of the player. The checks cover damage per hit, charge gain and spend, and buff durations.
 * They also cover dash distance, cancelling, wall climbing, jump blocking, and the Overcharged
 * model swap. Damage is written as 12 times a coefficient, for example 12 * 2.8 for Burst Fire.
 */
using System.Linq;
using RoR2;
using UnityEngine;
using Xunit;

namespace Zeri.Tests
{
    public class SkillTests
    {
        [Fact]
        public void BurstFireSplitsItsDamageOverSevenRoundsAndAddsCharge()
        {
            using var game = new Game();
            HealthComponent enemy = game.Enemy(new Vector3(0, 0, 10));
            game.Press("primary");
            game.Run(1);
            float[] rounds = game.Damage(enemy);
            Assert.Equal(7, rounds.Length);
            // The seven rounds sum to 12 * 2.8 = 33.6, about 4.8 each, and one burst adds 0.1
            // charge.
            Assert.Equal(12 * 2.8f, rounds.Sum(), 3);
            Assert.Equal(0.1f, game.Behaviour.currentChargeValue, 3);
        }

        [Fact]
        public void BurstFireFiresThreeRoundsUnderOvercharged()
        {
            using var game = new Game();
            HealthComponent enemy = game.Enemy(new Vector3(0, 0, 10));
            game.Body.AddTimedBuff(Prefabs.ult, 8);
            game.Press("primary");
            game.Run(1);
            // Three rounds of 11.2 total the same 33.6 as the seven normal rounds. Each value is
            // rounded to two places before the comparison.
            Assert.Equal(new[] { 11.2f, 11.2f, 11.2f }, game.Damage(enemy).Select(d => (float)System.Math.Round(d, 2)));
        }

        [Theory]
        [InlineData(false, false)]
        [InlineData(true, true)]
        public void BurstFirePiercesOnlyUnderSparkSurge(bool dash, bool secondEnemyHit)
        {
            using var game = new Game();
            // The second enemy stands 4 units behind the first on the same firing line.
            HealthComponent first = game.Enemy(new Vector3(0, 0, 10)), second = game.Enemy(new Vector3(0, 0, 14));
            if (dash) game.Body.AddTimedBuff(Prefabs.dash, 5);
            game.Press("primary");
            game.Run(1);
            Assert.Equal(7, game.Damage(first).Length);
            Assert.Equal(secondEnemyHit, game.Damage(second).Length > 0);
        }

        [Fact]
        public void ZapHitsTheTrackedEnemyAndSpendsTheCharge()
        {
            using var game = new Game();
            HealthComponent enemy = game.Enemy(new Vector3(0, 0, 15));
            game.Behaviour.AddCharge(1);
            game.Step();
            // After one Step, the primary slot holds the shared ZeriBehaviour.zap instance.
            Assert.Same(ZeriBehaviour.zap, game.Skills.primary.skillDef);
            game.Press("primary");
            game.Run(1);
            // Zap lands a single hit of 12 * 3.4 = 40.8.
            Assert.Equal(new[] { 12 * 3.4f }, game.Damage(enemy));
            Assert.Equal(0, game.Behaviour.currentChargeValue);
            Assert.Equal("ZERI_M1", game.Skills.primary.skillNameToken);
        }

        [Fact]
        public void ZapWithNoTargetDoesNotFireOrSpendTheCharge()
        {
            using var game = new Game();
            game.Behaviour.AddCharge(1);
            game.Press("primary");
            game.Run(1);
            // Game.hits must be empty, meaning nothing was hit.
            Assert.Empty(Game.hits);
            Assert.Equal(1, game.Behaviour.currentChargeValue);
            Assert.Same(ZeriBehaviour.zap, game.Skills.primary.skillDef);
        }

        [Theory]
        [InlineData(10, false, 120f)]
        [InlineData(30, false, 60f)]
        [InlineData(30, true, 120f)]
        public void UltrashockLaserBeamsNearTargetsOrUnderSparkSurgeElsePulses(float distance, bool dash, float damage)
        {
            using var game = new Game();
            HealthComponent enemy = game.Enemy(new Vector3(0, 0, distance));
            if (dash) game.Body.AddTimedBuff(Prefabs.dash, 5);
            game.Press("secondary");
            game.Run(1);
            Assert.Equal(new[] { damage }, game.Damage(enemy));
            // Only the beam slows.
            Assert.Equal(damage > 60 ? 3.5f : 7f, enemy.body.moveSpeed);
        }

        [Fact]
        public void UltrashockPulseTurnsIntoABeamOnTerrain()
        {
            using var game = new Game();
            game.Wall(new Vector3(0, 0, 20));
            HealthComponent behind = game.Enemy(new Vector3(0, 0, 25));
            game.Press("secondary");
            game.Run(1);
            // The enemy 5 units past the wall at z = 20 takes one hit of 12 * 3.6 * 2 = 86.4.
            Assert.Equal(12 * 3.6f * 2, game.Damage(behind).Single(), 3);
        }

        [Fact]
        public void SparkSurgeDashesAlongTheAimAndLeavesItsBuffForFiveSeconds()
        {
            using var game = new Game();
            game.Press("utility");
            Assert.True(game.Behaviour.dashing);
            // After 0.6 seconds the dash has ended, with the player between z = 11 and z = 13.
            game.Run(0.6f);
            Assert.False(game.Behaviour.dashing);
            Assert.InRange(game.player.transform.position.z, 11, 13);
            // At 5.1 seconds the buff is still present, and by 5.6 seconds it is gone, which
            // brackets five seconds.
            game.Run(4.5f);
            Assert.True(game.Body.HasBuff(Prefabs.dash));
            game.Run(0.5f);
            Assert.False(game.Body.HasBuff(Prefabs.dash));
        }

        [Theory]
        [InlineData(45, true)]
        [InlineData(80, false)]
        public void SparkSurgeClimbsWallsThatAreNotTooSteep(float slope, bool climbs)
        {
            using var game = new Game();
            game.Wall(new Vector3(0, 0, 6), slope);
            game.Press("utility");
            game.Run(0.6f);
            Assert.Equal(climbs, game.player.transform.position.y > 3);
            Assert.Equal(climbs, game.player.transform.position.z > 6);
        }

        [Fact]
        public void SparkSurgeIsCancelledByASecondPress()
        {
            using var game = new Game();
            game.Press("utility");
            game.Run(0.1f);
            game.Press("utility");
            // A second press ends the dash at once. The player then stays between z = 3 and z = 5,
            // short of the 11 to 13 reached by a full dash.
            Assert.False(game.Behaviour.dashing);
            game.Run(0.5f);
            Assert.InRange(game.player.transform.position.z, 3, 5);
        }

        [Fact]
        public void JumpIsBlockedOnlyDuringTheDash()
        {
            using var game = new Game();
            game.Press("utility");
            game.Press("jump");
            game.Run(0.1f);
            // A jump pressed during the dash leaves y at 0.9, while a jump after the dash raises
            // it.
            Assert.Equal(0.9f, game.player.transform.position.y, 3);
            game.Run(0.5f);
            game.Press("jump");
            game.Step();
            Assert.True(game.player.transform.position.y > 0.9f);
        }

        [Fact]
        public void LightningCrashHitsNearbyEnemiesAndOverchargesForEightSeconds()
        {
            using var game = new Game();
            HealthComponent near = game.Enemy(new Vector3(0, 0, 10)), far = game.Enemy(new Vector3(0, 0, 25));
            ChildLocator model = game.Body.modelLocator.modelTransform.GetComponent<ChildLocator>();
            game.Press("special");
            // Nothing is hit at 0.2 seconds. By 0.4 seconds the near enemy takes 12 * 7 = 84, and
            // the enemy at z = 25 takes nothing.
            game.Run(0.2f);
            Assert.Empty(game.Damage(near));
            game.Run(0.2f);
            Assert.Equal(new[] { 12 * 7f }, game.Damage(near));
            Assert.Empty(game.Damage(far));
            Assert.Equal(1.3f, game.Body.attackSpeed, 3);
            // With Overcharged alone, move speed is 7 * 1.15 = 8.05.
            Assert.Equal(7 * 1.15f, game.Body.moveSpeed, 3);
            Assert.False(model.FindChild("hair").gameObject.activeSelf);
            Assert.True(model.FindChild("ultHair").gameObject.activeSelf);
            // Eight more seconds remove Overcharged and bring back the normal hair.
            game.Run(8);
            Assert.False(game.Body.HasBuff(Prefabs.ult));
            Assert.True(model.FindChild("hair").gameObject.activeSelf);
            Assert.False(model.FindChild("ultHair").gameObject.activeSelf);
        }
    }
}
