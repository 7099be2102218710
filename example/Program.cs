// The host's part, and no more: loads the plug-in as the mod loader does, spawns the HUD and a Zeri
// body for the player as the game does, then reads the player's commands from standard input, one a
// line, stepping the engine between them.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using RoR2;
using RoR2.UI;
using TMPro;
using UnityEngine;
using UnityEngine.AddressableAssets;
using Zeri;

static class Program
{
    /// <summary>
    /// Positions matter: Step pushes entry 0 to skill1, 1 to skill2, 2 to skill3, 3 to skill4 and 4
    /// to jump. A name typed after press, hold or release must match one of these lowercase words;
    /// any other name is stored but never read.
    /// </summary>
    static readonly string[] buttons = { "primary", "secondary", "utility", "special", "jump" };
    /// <summary>
    /// A held name stays down on every frame until release removes it. A pressed name is down for
    /// one Step only, because Step clears pressed after pushing states. A name in both sets counts
    /// once.
    /// </summary>
    static readonly HashSet<string> held = new HashSet<string>(), pressed = new HashSet<string>();
    /// <summary>
    /// Every spawned body, the player first, kept for Status; destroyed entries stay in the list
    /// and are skipped there.
    /// </summary>
    static readonly List<GameObject> bodies = new List<GameObject>();
    static GameObject player, hud;

    static void Main()
    {
        // The plug-in is created before the player is spawned, since Spawn below takes its prefab
        // from MainPlugin.characterPrefab.
        new GameObject("BepInEx_Manager").AddComponent<MainPlugin>();
        hud = UnityEngine.Object.Instantiate(Addressables.LoadAssetAsync<GameObject>("RoR2/Base/UI/HUDSimple.prefab").WaitForCompletion());
        player = Spawn(MainPlugin.characterPrefab, Vector3.zero, TeamIndex.Player, "Zeri");
        hud.GetComponent<HUD>().targetBodyObject = player;
        Step();

        SkillLocator skills = player.GetComponent<SkillLocator>();
        // The survivor printed is the last SurvivorDef registered, which is the plug-in's only if
        // it registered last.
        Console.WriteLine($"Survivor: {Language.GetString(R2API.ContentAddition.survivorDefs.Last().cachedName)}");
        Console.WriteLine($"Passive: {Language.GetString(skills.passiveSkill.skillNameToken)}");
        foreach (GenericSkill slot in new[] { skills.primary, skills.secondary, skills.utility, skills.special })
            Console.WriteLine($"Skill: {Language.GetString(slot.skillNameToken)}");

        string line;
        while ((line = Console.ReadLine()) != null)
        {
            // Lowercased, so commands and skill names match regardless of case; the echo below
            // still prints the trimmed line in its typed case.
            string[] words = line.Trim().ToLowerInvariant().Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) continue;
            // Every word after the command becomes a number, and an unparsable one becomes 0, so
            // "aim 1 up 0" gives n = {1, 0, 0}. Invariant culture keeps the decimal separator a
            // period.
            float[] n = words.Skip(1).Select(w => float.TryParse(w, NumberStyles.Float, CultureInfo.InvariantCulture, out float f) ? f : 0f).ToArray();
            InputBankTest input = player.GetComponent<InputBankTest>();
            Console.WriteLine("> " + line.Trim());
            switch (words[0])
            {
                // The coordinates are the feet. The name counts the bodies so far, so the first
                // enemy after the player is Enemy1.
                case "enemy": Spawn(Addressables.LoadAssetAsync<GameObject>("RoR2/Base/Commando/CommandoBody.prefab").WaitForCompletion(), Arg3(n), TeamIndex.Monster, "Enemy" + bodies.Count); break;
                // With no fourth number the slope is 90 degrees, an upright face.
                case "wall": Wall(Arg3(n), n.Length > 3 ? n[3] : 90f); break;
                // Only the direction is kept: aim 0 0 5 equals aim 0 0 1, and aim 0 0 0 gives a
                // zero vector.
                case "aim": input.aimDirection = Arg3(n).normalized; break;
                // Horizontal and normalized, so move 3 0 equals move 1 0, and a diagonal is no
                // faster than a straight line.
                case "move": input.moveVector = new Vector3(n.ElementAtOrDefault(0), 0, n.ElementAtOrDefault(1)).normalized; break;
                case "press": pressed.Add(words[1]); break;
                case "hold": held.Add(words[1]); break;
                case "release": held.Remove(words[1]); break;
                // Sixty frames a second. Subtracting 1e-3 keeps float error from adding a frame,
                // so wait 0.1 gives ceil(5.999) = 6 steps. continue skips the single Step at the
                // loop's end.
                case "wait": for (int i = 0; i < Mathf.CeilToInt(n[0] * 60 - 1e-3f); i++) Step(); continue;
                // Status pushes no input and advances no time.
                case "status": Status(); continue;
                default: Console.WriteLine("commands: enemy X Y Z, wall X Y Z [SLOPE], aim X Y Z, move X Z, press|hold|release SKILL, wait SECONDS, status"); continue;
            }
            // Every other recognized command is followed by exactly one frame, so a press or aim
            // takes effect at once.
            Step();
        }
    }

    /// <summary>
    /// Missing numbers count as 0, so enemy 5 places a body at (5, 0, 0).
    /// </summary>
    static Vector3 Arg3(float[] n) => new Vector3(n.ElementAtOrDefault(0), n.ElementAtOrDefault(1), n.ElementAtOrDefault(2));

    static GameObject Spawn(GameObject prefab, Vector3 feet, TeamIndex team, string name)
    {
        // The given point is the feet, and the body's origin is set 0.9 units above it.
        GameObject body = UnityEngine.Object.Instantiate(prefab, feet + Vector3.up * 0.9f, Quaternion.identity);
        body.name = name;
        body.GetComponent<TeamComponent>().teamIndex = team;
        bodies.Add(body);
        return body;
    }

    // Terrain: a 10 by 20 slab centred on the point, facing the player, its face rising at SLOPE degrees.
    static void Wall(Vector3 center, float slope)
    {
        Vector3 facing = Vector3.ProjectOnPlane(center - player.transform.position, Vector3.up);
        // On the world layer, so the utility's wall raycast, which is masked to LayerIndex.world,
        // can hit it.
        var wall = new GameObject("Wall") { layer = LayerIndex.world.intVal };
        wall.transform.position = center;
        // LookRotation points the box's local z along the flattened line from the player. The tilt
        // about local x is then 90 minus the slope: slope 90 leaves the 20-unit side upright, and
        // slope 0 lays it flat. A point straight above or below the player falls back to world
        // forward.
        wall.transform.rotation = Quaternion.LookRotation(facing == Vector3.zero ? Vector3.forward : facing) * Quaternion.Euler(90f - slope, 0, 0);
        wall.AddComponent<BoxCollider>().size = new Vector3(10, 20, 1);
    }

    // Feeds the held and just-pressed buttons to the body, then runs one frame.
    static void Step()
    {
        InputBankTest input = player.GetComponent<InputBankTest>();
        bool Down(string b) => held.Contains(b) || pressed.Contains(b);
        input.skill1.PushState(Down(buttons[0]));
        input.skill2.PushState(Down(buttons[1]));
        input.skill3.PushState(Down(buttons[2]));
        input.skill4.PushState(Down(buttons[3]));
        input.jump.PushState(Down(buttons[4]));
        // Cleared after pushing, so a press is down for exactly this frame.
        pressed.Clear();
        Engine.Step();
    }

    static void Status()
    {
        // Unity's bool conversion drops destroyed bodies.
        foreach (GameObject body in bodies.Where(b => b))
        {
            HealthComponent health = body.GetComponent<HealthComponent>();
            Console.WriteLine($"{body.name}: health {health.health:0.##}/{health.fullHealth:0.##}{(health.alive ? "" : " (dead)")}, barrier {health.barrier:0.##}, at {body.transform.position}");
        }
        CharacterBody character = player.GetComponent<CharacterBody>();
        // Lists each buff def the player has, with its stack count.
        var buffs = BuffCatalog.buffDefs.Where(character.HasBuff).Select(b => $"{b.name} x{character.GetBuffCount(b)}");
        Console.WriteLine($"buffs: {(buffs.Any() ? string.Join(", ", buffs) : "none")}");
        Console.WriteLine($"move speed {character.moveSpeed:0.##}, attack speed {character.attackSpeed:0.##}");
        // The fraction is shown as a percentage, so 0.456 prints 45.6%.
        Console.WriteLine($"charge: {player.GetComponent<ZeriBehaviour>().currentChargeValue * 100:0.#}%");
        // Inactive children are searched too; with no ChargeBar the line reads no bar.
        Transform bar = hud.GetComponentsInChildren<Transform>(true).FirstOrDefault(t => t.name == "ChargeBar");
        Console.WriteLine($"HUD charge: {(bar ? bar.GetComponentsInChildren<TextMeshProUGUI>().First(t => t.name == "CurrentHealthText").text : "no bar")}");
        GenericSkill primary = player.GetComponent<SkillLocator>().primary;
        Console.WriteLine($"primary: {Language.GetString(primary.skillNameToken)} (icon {primary.defaultSkillDef.icon.name})");
        Console.WriteLine($"skate sparks: {(character.modelLocator.modelTransform.GetComponent<SkateSparks>().enabled ? "on" : "off")}");
    }
}
