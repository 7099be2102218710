// Stand-in for the game's addressable content: not the game's assets. Each path the plug-in or the
// example loads is served as a blank material or texture, or a prefab with just the children and
// components that are read from it. The stock Commando body is a working body.
using System;
using System.Collections.Generic;
using System.Linq;
using EntityStates;
using KinematicCharacterController;
using RoR2;
using RoR2.Orbs;
using RoR2.Projectile;
using RoR2.UI;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

namespace UnityEngine.AddressableAssets
{
    public struct AsyncOperationHandle<T>
    {
        public T Result;
        /// <summary>
        /// The result here is filled in at load time and simply returned; in Addressables,
        /// WaitForCompletion blocks until the load finishes.
        /// </summary>
        public T WaitForCompletion() => Result;
    }

    public static class Addressables
    {
        static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();
        public static AsyncOperationHandle<T> LoadAssetAsync<T>(object key)
        {
            // Only string keys work here, whereas Addressables also takes other key kinds such as
            // asset references.
            string path = (string)key;
            if (!loaded.TryGetValue(path, out Object asset)) loaded[path] = asset = StockContent.Build(path);
            if (!(asset is T)) Debug.LogError($"no {typeof(T).Name} at {path}");
            return new AsyncOperationHandle<T> { Result = asset is T t ? t : default };
        }
    }
}

namespace RoR2
{
    internal static class StockContent
    {
        static GameObject Make(string name, GameObject parent, params Type[] types)
        {
            var go = new GameObject(name);
            if (parent) go.transform.SetParent(parent.transform, false);
            else go.isPrefab = true;
            foreach (Type type in types) go.Attach((Component)Activator.CreateInstance(type, true));
            return go;
        }
        static GameObject Particles(string name, GameObject parent) => Make(name, parent, typeof(ParticleSystem), typeof(ParticleSystemRenderer));
        static GameObject Effect(string name, params Type[] types)
        {
            GameObject go = Make(name, null, new[] { typeof(EffectComponent), typeof(DestroyOnTimer) }.Concat(types).ToArray());
            go.GetComponent<DestroyOnTimer>().duration = 0.5f;
            return go;
        }

        internal static UnityEngine.Object Build(string path)
        {
            string file = path.Substring(path.LastIndexOf('/') + 1);
            if (path.EndsWith(".mat")) return new Material(file);
            if (path.EndsWith(".png")) return new Texture2D { name = file };
            switch (file)
            {
                case "CommandoBody.prefab": return CommandoBody();
                case "CommandoMonsterMaster.prefab":
                    GameObject master = Make("CommandoMonsterMaster", null, typeof(CharacterMaster));
                    master.GetComponent<CharacterMaster>().bodyPrefab = CommandoBody();
                    return master;
                case "ToolbotBody.prefab":
                    GameObject toolbot = Make("ToolbotBody", null, typeof(ModelLocator));
                    GameObject model = Make("mdlToolbot", toolbot, typeof(SkateSparks));
                    toolbot.GetComponent<ModelLocator>().modelTransform = model.transform;
                    model.GetComponent<SkateSparks>().leftParticleSystem = Particles("SkateSparksL", model).GetComponent<ParticleSystem>();
                    model.GetComponent<SkateSparks>().rightParticleSystem = Particles("SkateSparksR", model).GetComponent<ParticleSystem>();
                    return toolbot;
                case "LoaderGroundSlam.prefab":
                    GameObject slam = Effect("LoaderGroundSlam");
                    Make("Point Light", slam, typeof(Light));
                    foreach (string part in new[] { "Sphere, Expanding", "Debris", "Sparks, Single", "Ring", "Omni, Directional", "Flash Center" }) Particles(part, slam);
                    return slam;
                case "ChainLightningOrbEffect.prefab":
                    GameObject orb = Effect("ChainLightningOrbEffect", typeof(OrbEffect));
                    Make("Bezier", orb, typeof(LineRenderer));
                    return orb;
                case "TracerVoidRaidCrabTripleBeam.prefab":
                    GameObject beam = Effect("TracerVoidRaidCrabTripleBeam", typeof(Tracer));
                    Make("EndPoint", beam);
                    Make("StartPoint", beam);
                    foreach (string line in new[] { "Beam", "BeamInner", "BeamOuter" }) Make(line, beam, typeof(LineRenderer));
                    Make("Decal", beam, typeof(ThreeEyedGames.Decal));
                    Particles("Laser", Make("Particles", beam));
                    Particles("Petals", beam.transform.Find("Particles").gameObject);
                    return beam;
                case "TracerClayBruiserMinigun.prefab":
                    GameObject tracer = Effect("TracerClayBruiserMinigun", typeof(Tracer));
                    Transform[] points = { Make("StartTransform", tracer).transform, Make("EndTransform", tracer).transform };
                    foreach (string line in new[] { "Line", "Glow" })
                        Make(line, tracer, typeof(LineRenderer), typeof(BeamPointsFromTransforms)).GetComponent<BeamPointsFromTransforms>().pointTransforms = points;
                    return tracer;
                case "WindbladeProjectile.prefab":
                    GameObject projectile = Make("WindbladeProjectile", null, typeof(NetworkIdentity), typeof(ProjectileController), typeof(ProjectileDamage),
                        typeof(ProjectileSimple), typeof(SphereCollider), typeof(ProjectileSingleTargetImpact));
                    projectile.layer = LayerIndex.projectile.intVal;
                    projectile.GetComponent<SphereCollider>().radius = 0.3f;
                    return projectile;
                case "OmniImpactVFX.prefab": return Effect("OmniImpactVFX");
                case "GenericFootstepDust.prefab": return Effect("GenericFootstepDust");
                case "HUDSimple.prefab": return Hud();
            }
            Debug.LogError($"the stand-in serves nothing at {path}");
            return null;
        }

        // A body like the game's: root components, the "Body", "Weapon" and "Slide" machines, four
        // skill slots, and a model with one sphere hurtbox, so it can also stand as an enemy.
        static GameObject CommandoBody()
        {
            GameObject body = Make("CommandoBody", null, typeof(NetworkIdentity), typeof(CharacterBody), typeof(CharacterDirection), typeof(CharacterMotor),
                typeof(InputBankTest), typeof(CameraTargetParams), typeof(ModelLocator), typeof(HealthComponent), typeof(SfxLocator), typeof(Rigidbody),
                typeof(KinematicCharacterMotor), typeof(SkillLocator), typeof(TeamComponent), typeof(Inventory), typeof(CharacterDeathBehavior),
                typeof(EntityStateMachine), typeof(EntityStateMachine), typeof(EntityStateMachine), typeof(NetworkStateMachine),
                typeof(GenericSkill), typeof(GenericSkill), typeof(GenericSkill), typeof(GenericSkill));
            GameObject modelBase = Make("ModelBase", body);
            modelBase.transform.localPosition = Vector3.down * CharacterMotor.halfHeight;
            GameObject model = Make("mdlCommandoDualies", modelBase, typeof(Animator), typeof(ChildLocator), typeof(CharacterModel), typeof(HurtBoxGroup));
            GameObject hurtBoxObject = Make("MainHurtBox", model, typeof(SphereCollider), typeof(HurtBox));
            hurtBoxObject.transform.localPosition = Vector3.up * CharacterMotor.halfHeight;
            hurtBoxObject.layer = LayerIndex.entityPrecise.intVal;
            hurtBoxObject.GetComponent<SphereCollider>().radius = 1f;
            Make("CameraPivot", body).transform.localPosition = Vector3.up * 0.7f;
            GameObject aimOrigin = Make("AimOrigin", body);
            aimOrigin.transform.localPosition = Vector3.up * 0.5f;

            var hurtBox = hurtBoxObject.GetComponent<HurtBox>();
            hurtBox.healthComponent = body.GetComponent<HealthComponent>();
            hurtBox.hurtBoxGroup = model.GetComponent<HurtBoxGroup>();
            model.GetComponent<HurtBoxGroup>().hurtBoxes = new[] { hurtBox };
            model.GetComponent<HurtBoxGroup>().mainHurtBox = hurtBox;
            body.GetComponent<HealthComponent>().health = 110;
            body.GetComponent<CharacterBody>().aimOriginTransform = aimOrigin.transform;
            body.GetComponent<ModelLocator>().modelTransform = model.transform;
            body.GetComponent<ModelLocator>().modelBaseTransform = modelBase.transform;
            body.GetComponent<CharacterDirection>().targetTransform = modelBase.transform;
            body.GetComponent<CharacterMotor>().characterDirection = body.GetComponent<CharacterDirection>();
            body.GetComponent<KinematicCharacterMotor>().CharacterController = body.GetComponent<CharacterMotor>();
            body.GetComponent<CameraTargetParams>().cameraParams = ScriptableObject.CreateInstance<CharacterCameraParams>();

            EntityStateMachine[] machines = body.GetComponents<EntityStateMachine>();
            string[] names = { "Body", "Weapon", "Slide" };
            for (int i = 0; i < machines.Length; i++)
            {
                machines[i].customName = names[i];
                machines[i].mainStateType = new SerializableEntityStateType(i == 0 ? typeof(GenericCharacterMain) : typeof(Idle));
            }
            body.GetComponent<NetworkStateMachine>().stateMachines = machines;
            body.GetComponent<CharacterDeathBehavior>().deathStateMachine = machines[0];
            body.GetComponent<CharacterDeathBehavior>().deathState = new SerializableEntityStateType(typeof(GenericCharacterDeath));

            GenericSkill[] skills = body.GetComponents<GenericSkill>();
            var locator = body.GetComponent<SkillLocator>();
            locator.primary = skills[0];
            locator.secondary = skills[1];
            locator.utility = skills[2];
            locator.special = skills[3];
            return body;
        }

        // A HUD whose main panel holds a health bar of five images and its two texts.
        static GameObject Hud()
        {
            GameObject hud = Make("HUDSimple", null, typeof(HUD));
            GameObject panel = Make("MainUIArea", Make("MainContainer", hud));
            GameObject bar = Make("HealthBar", Make("BottomLeftCluster", panel), typeof(HealthBar), typeof(Image));
            foreach (string image in new[] { "BackgroundImage", "DelayImage", "FillImage", "ShieldImage" }) Make(image, bar, typeof(Image));
            foreach (string text in new[] { "CurrentHealthText", "FullHealthText" }) Make(text, bar, typeof(TMPro.TextMeshProUGUI));
            hud.GetComponent<HUD>().mainUIPanel = panel;
            return hud;
        }
    }
}
