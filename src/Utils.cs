/*
 * Builds objects and definitions for the plug-in. Buffs, skill families and effects are registered
 * with R2API's ContentAddition as soon as they are made, so callers get content that is already
 * added. Materials are fresh copies of the Commando material loaded through Prefabs.Load, so each
 * call can set its own texture and color without changing the loaded one. Component helpers attach
 * to the object given and set only the named fields. The effect helper reuses components the
 * prefab already has before adding any.
 */
using System.Linq;
using EntityStates;
using R2API;
using RoR2;
using RoR2.Skills;
using Rewired.ComponentControls.Effects;
using UnityEngine;

namespace Zeri
{
    /// <summary>
    /// Small builders for buffs, materials, state machines, skills, the display model, the skin and
    /// effects.
    /// </summary>
    internal static class Utils
    {
        /// <summary>
        /// The def is registered before it is returned, so each call adds a new buff to content;
        /// call it once per buff.
        /// </summary>
        internal static BuffDef NewBuffDef(string name, bool canStack, bool isDebuff, Sprite icon, Color color)
        {
            BuffDef buffDef = ScriptableObject.CreateInstance<BuffDef>();
            buffDef.name = name;
            buffDef.canStack = canStack;
            buffDef.isDebuff = isDebuff;
            buffDef.iconSprite = icon;
            buffDef.buffColor = color;
            ContentAddition.AddBuffDef(buffDef);
            return buffDef;
        }

        internal static Material InstantiateMaterial(Texture texture)
        {
            // Object.Instantiate copies the loaded material, so changing its texture leaves the
            // shared original as it was.
            Material material = Object.Instantiate(Prefabs.Load<Material>("RoR2/Base/Commando/matCommandoDualies.mat"));
            material.mainTexture = texture;
            return material;
        }

        internal static Material InstantiateMaterial(Texture texture, Color color, float emission)
        {
            // Builds on the plain overload, then sets the same color as both base and emission
            // color, with emission as its power.
            Material material = InstantiateMaterial(texture);
            material.color = color;
            material.SetColor("_EmColor", color);
            material.SetFloat("_EmPower", emission);
            return material;
        }

        internal static EntityStateMachine NewStateMachine<T>(GameObject obj, string customName) where T : EntityState
        {
            // One state type serves as both initial and main, so the machine starts in T and
            // returns to T whenever it is sent to its main state.
            SerializableEntityStateType state = new SerializableEntityStateType(typeof(T));
            EntityStateMachine stateMachine = obj.AddComponent<EntityStateMachine>();
            stateMachine.customName = customName;
            stateMachine.initialStateType = state;
            stateMachine.mainStateType = state;
            return stateMachine;
        }

        internal static GenericSkill NewGenericSkill(GameObject obj, SkillDef skill)
        {
            SkillFamily family = ScriptableObject.CreateInstance<SkillFamily>();
            // The family has a single variant, so the slot offers only this skill.
            family.variants = new[] { new SkillFamily.Variant { skillDef = skill } };
            ContentAddition.AddSkillFamily(family);
            GenericSkill generic = obj.AddComponent<GenericSkill>();
            generic._skillFamily = family;
            return generic;
        }

        internal static GameObject NewDisplayModel(GameObject model, string name)
        {
            // The clone is not registered for networking, and its CharacterModel is cut loose from
            // any body, since it is only a display.
            GameObject display = PrefabAPI.InstantiateClone(model, name, false);
            display.GetComponentInChildren<CharacterModel>().body = null;
            return display;
        }

        internal static LoadoutAPI.SkinDefInfo CreateNewSkinDefInfo(SkinnedMeshRenderer[] renderers, GameObject root, string nameToken, string name, CharacterModel.RendererInfo[] rendererInfos)
        {
            return new LoadoutAPI.SkinDefInfo
            {
                Name = name,
                NameToken = nameToken,
                RootObject = root,
                RendererInfos = rendererInfos,
                MeshReplacements = renderers.Select(r => new SkinDef.MeshReplacement { renderer = r, mesh = r.sharedMesh }).ToArray()
            };
        }

        /// <summary>
        /// A duration of -1 keeps the prefab's own DestroyOnTimer.
        /// </summary>
        internal static void RegisterEffect(this GameObject effect, float duration, string soundName)
        {
            EffectComponent effectComponent = effect.GetComponent<EffectComponent>();
            if (!effectComponent) effectComponent = effect.AddComponent<EffectComponent>();
            effectComponent.soundName = soundName;
            // Only exactly -1 skips the timer; any other value, 0 included, is written to a
            // DestroyOnTimer that is reused or added.
            if (duration != -1)
            {
                DestroyOnTimer timer = effect.GetComponent<DestroyOnTimer>();
                if (!timer) timer = effect.AddComponent<DestroyOnTimer>();
                timer.duration = duration;
            }
            // Registered last, after the sound and timer are set on the prefab.
            ContentAddition.AddEffect(effect);
        }

        internal static void AddRotationComponent(GameObject obj, float speed, RotateAroundAxis.RotationAxis axis)
        {
            RotateAroundAxis rotation = obj.AddComponent<RotateAroundAxis>();
            // Speed is set to Fast, so the value given goes in fastRotationSpeed, the field paired
            // with that mode.
            rotation.speed = RotateAroundAxis.Speed.Fast;
            rotation.fastRotationSpeed = speed;
            rotation.rotateAroundAxis = axis;
            // Rotates about the object's own axis, so it follows the object's orientation.
            rotation.relativeTo = Space.Self;
        }

        /// <summary>
        /// The object grows from nothing to its full scale over the given time.
        /// </summary>
        internal static void AddScaleComponent(GameObject obj, float time)
        {
            ObjectScaleCurve scale = obj.AddComponent<ObjectScaleCurve>();
            scale.useOverallCurveOnly = true;
            // A linear curve over timeMax seconds: with time 0.5 the object is at half scale after
            // 0.25 s.
            scale.overallCurve = AnimationCurve.Linear(0, 0, 1, 1);
            scale.timeMax = time;
        }
    }
}
