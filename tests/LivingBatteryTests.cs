/*
 * Checks the passive charge meter: moving fills ZeriBehaviour.currentChargeValue, and a full meter
 * swaps the primary to Zap. The HUD ChargeBar shows the value both as text and as a fill amount.
 * Two helpers find the bar under game.hud by name and read its CurrentHealthText label. Their
 * Single calls make a test fail if the bar or the label is missing or duplicated.
 */
using System;
using System.IO;
using System.Linq;
using RoR2;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Zeri.Tests
{
    public class LivingBatteryTests
    {
        static Transform Bar(Game game) => game.hud.GetComponentsInChildren<Transform>().Single(t => t.name == "ChargeBar");
        static string BarText(Game game) => Bar(game).GetComponentsInChildren<TextMeshProUGUI>().Single(t => t.name == "CurrentHealthText").text;

        [Fact]
        public void MovingFillsTheChargeUntilZapReplacesThePrimaryAndTheBarReadsFull()
        {
            using var game = new Game();
            // A second of standing still leaves the charge at zero, so charge comes from movement
            // rather than elapsed time.
            game.Run(1);
            Assert.Equal(0, game.Behaviour.currentChargeValue);
            game.Input.moveVector = Vector3.right;
            // Six seconds of moving reads 50, and 12.1 seconds reads 100. That is about one
            // twelfth of a full meter per second of movement.
            game.Run(6);
            Assert.Equal("50", BarText(game));
            Assert.Equal("ZERI_M1", game.Skills.primary.skillNameToken);
            game.Run(6.1f);
            Assert.Equal("ZERI_M1_ZAP", game.Skills.primary.skillNameToken);
            Assert.Equal("100", BarText(game));
            Assert.Equal(1, Bar(game).GetComponentsInChildren<Image>().Single(i => i.name == "FillImage").fillAmount);
            // The bar must sit at child index 1 under its parent.
            Assert.Equal("ChargeBar", Bar(game).parent.GetChild(1).name);
        }

        [Fact]
        public void ChargeBuildsWhileTheBodyHasNoModelYet()
        {
            using var game = new Game();
            GameObject other = game.Spawn(MainPlugin.characterPrefab, new Vector3(5, 0, 0), TeamIndex.Player);
            // Clearing modelTransform on a second body shows that charging works without a model.
            other.GetComponent<ModelLocator>().modelTransform = null;
            other.GetComponent<InputBankTest>().moveVector = Vector3.right;
            game.Run(1.2f);
            // 1.2 seconds of movement at one twelfth per second gives 0.1.
            Assert.Equal(0.1f, other.GetComponent<ZeriBehaviour>().currentChargeValue, 2);
        }

        [Fact]
        public void ChargeStopsAtFullWithOneGainSoundAndZapSpendsItAll()
        {
            using var game = new Game();
            // Console output is redirected so the sound lines can be counted. The finally block
            // restores the original writer even if a step throws.
            TextWriter console = Console.Out;
            var output = new StringWriter();
            Console.SetOut(output);
            try
            {
                game.Input.moveVector = Vector3.right;
                // Fourteen seconds passes the roughly twelve needed to fill the meter, and then
                // another 0.1 is added to the already full meter.
                game.Run(14);
                game.Behaviour.AddCharge(0.1f);
                game.Step();
            }
            finally { Console.SetOut(console); }
            // Only one gain-sound line may appear despite the overfill, and the value must stay at
            // 1.
            Assert.Single(output.ToString().Split('\n'), l => l.Contains(Sounds.Play_Zeri_Zap_Gain));
            Assert.Equal(1, game.Behaviour.currentChargeValue);
            // Movement stops here so that moving cannot refill the meter after Zap spends it to 0.
            game.Input.moveVector = Vector3.zero;
            game.Enemy(game.Body.footPosition + Vector3.forward * 15);
            game.Step();
            game.Press("primary");
            game.Run(1);
            Assert.Equal("0", BarText(game));
            Assert.Equal("ZERI_M1", game.Skills.primary.skillNameToken);
        }

        [Fact]
        public void IconAndSkateSparksFollowTheBuffsAndTheBarGoesWithTheBody()
        {
            using var game = new Game();
            SkateSparks sparks = game.Body.modelLocator.modelTransform.GetComponent<SkateSparks>();
            // The skill def is captured once, so the icon asserts check that this same instance's
            // icon changes.
            var primary = game.Skills.primary.skillDef;
            game.Step();
            Assert.Same(Prefabs.burst, primary.icon);
            Assert.False(sparks.enabled);
            // Spark Surge alone switches the icon to burst2. Adding Overcharged switches it to
            // burstR2 and enables the skate sparks with their left particle system active.
            game.Body.AddTimedBuff(Prefabs.dash, 5);
            game.Step();
            Assert.Same(Prefabs.burst2, primary.icon);
            game.Body.AddTimedBuff(Prefabs.ult, 5);
            game.Run(0.1f);
            Assert.Same(Prefabs.burstR2, primary.icon);
            Assert.True(sparks.enabled && sparks.leftParticleSystem.gameObject.activeSelf);
            // Once the player object is destroyed, no ChargeBar may remain under the HUD.
            UnityEngine.Object.Destroy(game.player);
            Assert.DoesNotContain(game.hud.GetComponentsInChildren<Transform>(), t => t.name == "ChargeBar");
        }
    }
}
