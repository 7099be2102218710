/*
 * Drives the Zeri plug-in for tests. Load installs the plug-in and a damage hook once per process.
 * Each Game spawns a player body and a HUD, and Step pushes the held buttons into the body's input
 * bank before advancing the engine one frame. Every hit lands in the static hits list, which each
 * new Game clears, so the assembly attribute keeps tests from running in parallel. Spawn, Enemy,
 * Wall and Hud record what they create so that Dispose can destroy it and run the engine once
 * more.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RoR2;
using UnityEngine;
using UnityEngine.AddressableAssets;
using Xunit;
using Zeri;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Zeri.Tests
{
    /// <summary>
    /// Loads the plug-in once, as the mod loader does, spawns a Zeri body for the player as the game
    /// does, and feeds it input one frame at a time. Disposing removes what the test spawned.
    /// </summary>
    internal class Game : IDisposable
    {
        static bool loaded;
        public static readonly List<(HealthComponent victim, DamageInfo hit)> hits = new List<(HealthComponent, DamageInfo)>();
        readonly List<GameObject> spawned = new List<GameObject>();
        readonly HashSet<string> held = new HashSet<string>();
        public readonly GameObject player, hud;

        public static void Load()
        {
            // The plug-in object and the hook are added only once per process. Adding the hook
            // again would record every hit twice.
            if (loaded) return;
            new GameObject("BepInEx_Manager").AddComponent<MainPlugin>();
            // Outermost, so each hit is seen as it was dealt.
            On.RoR2.HealthComponent.TakeDamage += (orig, self, damageInfo) =>
            {
                hits.Add((self, damageInfo));
                orig(self, damageInfo);
            };
            loaded = true;
        }

        public Game()
        {
            Load();
            hits.Clear();
            player = Spawn(MainPlugin.characterPrefab, Vector3.zero, TeamIndex.Player);
            hud = Hud();
            // Base crit chance is zeroed before stats are recalculated, so the player's hits are
            // not made crits by base chance.
            Body.baseCrit = 0;
            Body.RecalculateStats();
            Step();
        }

        public CharacterBody Body => player.GetComponent<CharacterBody>();
        public InputBankTest Input => player.GetComponent<InputBankTest>();
        public ZeriBehaviour Behaviour => player.GetComponent<ZeriBehaviour>();
        public SkillLocator Skills => player.GetComponent<SkillLocator>();

        public GameObject Spawn(GameObject prefab, Vector3 feet, TeamIndex team)
        {
            // Callers give a foot position and the body is placed 0.9 above it, so feet at the
            // origin put the body at (0, 0.9, 0).
            GameObject body = UnityEngine.Object.Instantiate(prefab, feet + Vector3.up * 0.9f, Quaternion.identity);
            body.GetComponent<TeamComponent>().teamIndex = team;
            spawned.Add(body);
            return body;
        }

        public HealthComponent Enemy(Vector3 feet, float health = 1000)
        {
            var enemy = Spawn(Addressables.LoadAssetAsync<GameObject>("RoR2/Base/Commando/CommandoBody.prefab").WaitForCompletion(), feet, TeamIndex.Monster).GetComponent<HealthComponent>();
            enemy.body.baseMaxHealth = health;
            enemy.body.RecalculateStats();
            enemy.health = health;
            return enemy;
        }

        // Terrain whose face toward -z rises at the given slope.
        public void Wall(Vector3 center, float slope = 90)
        {
            var wall = new GameObject("Wall") { layer = LayerIndex.world.intVal };
            wall.transform.position = center;
            // A slope of 90 leaves the 10 by 20 by 1 box upright, with its thin side along z. A
            // slope of 45 tilts it 45 degrees about x, so its -z face leans back.
            wall.transform.rotation = Quaternion.Euler(90 - slope, 0, 0);
            wall.AddComponent<BoxCollider>().size = new Vector3(10, 20, 1);
            spawned.Add(wall);
        }

        public GameObject Hud()
        {
            GameObject hud = UnityEngine.Object.Instantiate(Addressables.LoadAssetAsync<GameObject>("RoR2/Base/UI/HUDSimple.prefab").WaitForCompletion());
            hud.GetComponent<RoR2.UI.HUD>().targetBodyObject = player;
            spawned.Add(hud);
            return hud;
        }

        /// <summary>
        /// Each crit hit counts double, so a crit of 12 is reported as 24, in the order the hits
        /// were dealt.
        /// </summary>
        public float[] Damage(HealthComponent victim) => hits.Where(h => h.victim == victim).Select(h => h.hit.damage * (h.hit.crit ? 2 : 1)).ToArray();

        public void Hold(string button, bool down)
        {
            if (down) held.Add(button); else held.Remove(button);
        }

        public void Press(string button)
        {
            // The button is down for exactly one Step. The release is pushed on the next Step.
            Hold(button, true);
            Step();
            Hold(button, false);
        }

        public void Step()
        {
            Input.skill1.PushState(held.Contains("primary"));
            Input.skill2.PushState(held.Contains("secondary"));
            Input.skill3.PushState(held.Contains("utility"));
            Input.skill4.PushState(held.Contains("special"));
            Input.jump.PushState(held.Contains("jump"));
            Engine.Step();
        }

        public void Run(float seconds)
        {
            // Steps are counted at 60 a second, rounded up, so 0.25 s gives 15 steps. The 1e-3
            // keeps a product a hair above a whole number from adding an extra frame.
            for (int i = 0; i < Mathf.CeilToInt(seconds * 60 - 1e-3f); i++) Step();
        }

        public void Dispose()
        {
            foreach (GameObject go in spawned) UnityEngine.Object.Destroy(go);
            // Engine is run once more after the destroys.
            Engine.Run(1);
        }
    }
}
