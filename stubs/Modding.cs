// Stand-in for the mod loader (BepInEx), the content API (R2API), the generated On.* hooks, the
// Wwise sound engine and the small engine add-ons the plug-in names: not those libraries. Registries
// keep what is added; hooks run in turn around the game's own step; sounds are reported through Debug.Log.
using System;
using System.Collections.Generic;
using RoR2;
using RoR2.Skills;
using EntityStates;
using UnityEngine;

namespace BepInEx
{
    public enum DependencyFlags { HardDependency = 1, SoftDependency = 2 }
    /// <summary>
    /// These attributes ignore their arguments here, while BepInEx's chainloader reads them to
    /// find, order and load plug-ins.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class BepInDependency : Attribute { public BepInDependency(string guid, DependencyFlags flags = DependencyFlags.HardDependency) { } }
    [AttributeUsage(AttributeTargets.Class)]
    public class BepInPlugin : Attribute { public BepInPlugin(string guid, string name, string version) { } }
    /// <summary>
    /// Empty here; BepInEx's BaseUnityPlugin also gives a plug-in its Logger, Config and Info.
    /// </summary>
    public class BaseUnityPlugin : MonoBehaviour { }
}

namespace R2API.Utils
{
    public enum CompatibilityLevel { NoNeedForSync, EveryoneMustHaveMod }
    public enum VersionStrictness { DifferentModVersionsAreOk, EveryoneNeedSameModVersion }
    [AttributeUsage(AttributeTargets.Class)]
    public class NetworkCompatibility : Attribute { public NetworkCompatibility(CompatibilityLevel level, VersionStrictness strictness) { } }
}

namespace R2API
{
    public static class PrefabAPI
    {
        public static readonly List<GameObject> networkedPrefabs = new List<GameObject>();
        // A prefab copy: it gets no Awake, OnEnable or Update until it is instantiated.
        public static GameObject InstantiateClone(GameObject original, string nameToSet, bool registerNetwork = true)
        {
            var clone = (GameObject)UnityEngine.Object.Clone(original, null, asPrefab: true);
            clone.name = nameToSet;
            if (registerNetwork) networkedPrefabs.Add(clone);
            return clone;
        }
    }

    public static class ContentAddition
    {
        public static readonly List<GameObject> bodyPrefabs = new List<GameObject>(), masterPrefabs = new List<GameObject>(), projectilePrefabs = new List<GameObject>();
        public static readonly List<SurvivorDef> survivorDefs = new List<SurvivorDef>();
        public static readonly List<SkillDef> skillDefs = new List<SkillDef>();
        public static readonly List<SkillFamily> skillFamilies = new List<SkillFamily>();
        public static readonly List<Type> entityStateTypes = new List<Type>();
        public static List<GameObject> effectPrefabs => EffectCatalog.effects;
        public static List<BuffDef> buffDefs => BuffCatalog.buffDefs;

        static bool Add<T>(List<T> list, T item)
        {
            if (item == null || list.Contains(item)) return false;
            list.Add(item);
            return true;
        }
        public static bool AddBody(GameObject bodyPrefab) => Add(bodyPrefabs, bodyPrefab);
        public static bool AddMaster(GameObject masterPrefab) => Add(masterPrefabs, masterPrefab);
        public static bool AddProjectile(GameObject projectilePrefab) => Add(projectilePrefabs, projectilePrefab);
        public static bool AddEffect(GameObject effectPrefab) => Add(EffectCatalog.effects, effectPrefab);
        public static bool AddSurvivorDef(SurvivorDef survivorDef) => Add(survivorDefs, survivorDef);
        public static bool AddSkillDef(SkillDef skillDef) => Add(skillDefs, skillDef);
        public static bool AddSkillFamily(SkillFamily skillFamily) => Add(skillFamilies, skillFamily);
        public static bool AddBuffDef(BuffDef buffDef)
        {
            if (BuffCatalog.buffDefs.Contains(buffDef)) return false;
            BuffCatalog.Add(buffDef);
            return true;
        }
        public static SerializableEntityStateType AddEntityState<T>(out bool wasAdded) where T : EntityState
        {
            wasAdded = Add(entityStateTypes, typeof(T));
            return new SerializableEntityStateType(typeof(T));
        }
    }

    public static class LanguageAPI
    {
        internal static readonly Dictionary<string, string> strings = new Dictionary<string, string>();
        public static void Add(string key, string value) => strings[key] = value;
    }

    public static class LoadoutAPI
    {
        public struct SkinDefInfo
        {
            public string Name, NameToken;
            public GameObject RootObject;
            public CharacterModel.RendererInfo[] RendererInfos;
            public SkinDef.MeshReplacement[] MeshReplacements;
        }
        public static SkinDef CreateNewSkinDef(SkinDefInfo info)
        {
            var skin = ScriptableObject.CreateInstance<SkinDef>();
            skin.name = info.Name;
            skin.nameToken = info.NameToken;
            skin.rootObject = info.RootObject;
            skin.rendererInfos = info.RendererInfos;
            skin.meshReplacements = info.MeshReplacements;
            return skin;
        }
    }

    public static class SoundAPI
    {
        public static class SoundBanks
        {
            public static readonly List<byte[]> banks = new List<byte[]>();
            public static uint Add(byte[] bank)
            {
                banks.Add(bank);
                // The id returned is just the count of banks added so far, not the bank ID Wwise
                // gives when it loads a bank.
                return (uint)banks.Count;
            }
        }
    }

    public static class OrbAPI
    {
        public static readonly List<Type> orbTypes = new List<Type>();
        public static bool AddOrb(Type orbType)
        {
            if (orbTypes.Contains(orbType)) return false;
            orbTypes.Add(orbType);
            return true;
        }
    }

    public static class RecalculateStatsAPI
    {
        /// <summary>
        /// Carries only these two of the stat fields that R2API's StatHookEventArgs offers.
        /// </summary>
        public class StatHookEventArgs { public float moveSpeedMultAdd, attackSpeedMultAdd; }
        public delegate void StatHookEventHandler(CharacterBody sender, StatHookEventArgs args);
        public static event StatHookEventHandler GetStatCoefficients;
        internal static void Invoke(CharacterBody sender, StatHookEventArgs args) => GetStatCoefficients?.Invoke(sender, args);
    }
}

namespace On.RoR2
{
    public static class HealthComponent
    {
        public delegate void orig_TakeDamage(global::RoR2.HealthComponent self, global::RoR2.DamageInfo damageInfo);
        public delegate void hook_TakeDamage(orig_TakeDamage orig, global::RoR2.HealthComponent self, global::RoR2.DamageInfo damageInfo);
        static readonly List<hook_TakeDamage> hooks = new List<hook_TakeDamage>();
        public static event hook_TakeDamage TakeDamage { add => hooks.Add(value); remove => hooks.Remove(value); }

        // The last hook added runs outermost; the innermost orig is the game's own damage step.
        internal static void Run(global::RoR2.HealthComponent self, global::RoR2.DamageInfo damageInfo)
        {
            orig_TakeDamage call = (s, d) => s.TakeDamageCore(d);
            foreach (hook_TakeDamage hook in hooks.ToArray())
            {
                orig_TakeDamage inner = call;
                call = (s, d) => hook(inner, s, d);
            }
            call(self, damageInfo);
        }
    }
}

namespace On.RoR2.UI
{
    public static class HUD
    {
        public delegate void orig_Update(global::RoR2.UI.HUD self);
        public delegate void hook_Update(orig_Update orig, global::RoR2.UI.HUD self);
        static readonly List<hook_Update> hooks = new List<hook_Update>();
        public static event hook_Update Update { add => hooks.Add(value); remove => hooks.Remove(value); }

        internal static void Run(global::RoR2.UI.HUD self)
        {
            // Here the innermost orig does nothing, whereas the generated hook's orig runs the
            // game's own HUD.Update.
            orig_Update call = s => { };
            foreach (hook_Update hook in hooks.ToArray())
            {
                orig_Update inner = call;
                call = s => hook(inner, s);
            }
            call(self);
        }
    }
}

// Reports each sound posted instead of playing it.
public static class AkSoundEngine
{
    static uint lastId;
    public static uint PostEvent(string eventName, GameObject gameObject)
    {
        if (string.IsNullOrEmpty(eventName)) return 0;
        Debug.Log($"sound {eventName} on {(gameObject ? gameObject.name : "nothing")}");
        return ++lastId;
    }
    public static void StopPlayingID(uint playingId)
    {
        if (playingId != 0) Debug.Log($"sound {playingId} stopped");
    }
}

namespace KinematicCharacterController
{
    public interface ICharacterController { }
    /// <summary>
    /// Holds only the controller reference here; the real KinematicCharacterMotor moves and
    /// collides the character capsule.
    /// </summary>
    public class KinematicCharacterMotor : MonoBehaviour { public ICharacterController CharacterController; }
}

namespace ThreeEyedGames { public class Decal : MonoBehaviour { } }

namespace Rewired.ComponentControls.Effects
{
    public class RotateAroundAxis : MonoBehaviour
    {
        public enum Speed { Stopped, Slow, Fast }
        public enum RotationAxis { X_AXIS, Y_AXIS, Z_AXIS }
        public Speed speed = Speed.Slow;
        public float slowRotationSpeed = 15f, fastRotationSpeed = 35f;
        public RotationAxis rotateAroundAxis;
        public Space relativeTo;

        void Update()
        {
            float degrees = (speed == Speed.Fast ? fastRotationSpeed : speed == Speed.Slow ? slowRotationSpeed : 0) * Time.deltaTime;
            Vector3 axis = rotateAroundAxis == RotationAxis.X_AXIS ? Vector3.right : rotateAroundAxis == RotationAxis.Y_AXIS ? Vector3.up : Vector3.forward;
            transform.localRotation = transform.localRotation * Quaternion.AngleAxis(degrees, axis);
        }
    }
}

namespace UnityEngine { public enum Space { World, Self } }
