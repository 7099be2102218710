// Stand-in for the game's body, health, buffs, skills, state machines and tracking: not the game.
// Plain C# that does the host's part of what the plug-in calls, so its states and hooks run for real.
using System;
using System.Collections.Generic;
using System.Linq;
using EntityStates;
using RoR2.Skills;
using UnityEngine;
using UnityEngine.Networking;

namespace RoR2
{
    public enum TeamIndex { None = -1, Neutral, Player, Monster }
    public enum HullClassification { Human, Golem, BeetleQueen }
    [Flags] public enum DamageType { Generic = 0, NonLethal = 1, BypassArmor = 2, SlowOnHit = 4, BypassBlock = 8, IgniteOnHit = 16, Shock5s = 32, WeakPointHit = 64 }
    public enum DamageColorIndex { Default, Bleed, Heal, Item, WeakPoint }
    public enum ProcType { Behemoth, ChainLightning, Rings }
    public enum BuffIndex { None = -1 }

    public struct ProcChainMask
    {
        uint mask;
        public void AddProc(ProcType proc) => mask |= 1u << (int)proc;
        public bool HasProc(ProcType proc) => (mask & (1u << (int)proc)) != 0;
    }

    public class DamageInfo
    {
        public float damage, procCoefficient = 1f;
        public bool crit;
        public GameObject attacker, inflictor;
        public Vector3 position, force;
        public ProcChainMask procChainMask;
        public DamageType damageType;
        public DamageColorIndex damageColorIndex;
    }

    public class BuffDef : ScriptableObject
    {
        public Color buffColor = Color.white;
        public bool canStack, isDebuff;
        public Sprite iconSprite;
        public BuffIndex buffIndex = BuffIndex.None;
    }

    public static class BuffCatalog
    {
        public static readonly List<BuffDef> buffDefs = new List<BuffDef>();
        internal static readonly BuffDef slow50 = Add(new BuffDef { name = "Slow50", isDebuff = true });
        internal static BuffDef Add(BuffDef def)
        {
            def.buffIndex = (BuffIndex)buffDefs.Count;
            buffDefs.Add(def);
            return def;
        }
    }

    public class ItemDef : ScriptableObject { }
    public static class DLC1Content { public static class Items { public static ItemDef EquipmentMagazineVoid = new ItemDef { name = "EquipmentMagazineVoid" }; } }

    public class Inventory : MonoBehaviour
    {
        readonly Dictionary<ItemDef, int> items = new Dictionary<ItemDef, int>();
        public int GetItemCount(ItemDef item) => items.TryGetValue(item, out int n) ? n : 0;
        public void GiveItem(ItemDef item, int count = 1) => items[item] = GetItemCount(item) + count;
    }

    public class TeamComponent : MonoBehaviour
    {
        public TeamIndex teamIndex = TeamIndex.None;
        public static TeamIndex GetObjectTeam(GameObject go) => go && go.GetComponent<TeamComponent>() is TeamComponent team && team ? team.teamIndex : TeamIndex.None;
    }

    public class CharacterBody : MonoBehaviour
    {
        [Flags] public enum BodyFlags { None = 0, IgnoreFallDamage = 1, Mechanical = 2, ImmuneToExecutes = 4 }
        class TimedBuff { public BuffDef buffDef; public float timer; }

        public string baseNameToken, subtitleNameToken;
        public BodyFlags bodyFlags;
        public bool rootMotionInMainState, wasLucky, hideCrosshair, isChampion;
        public float mainRootSpeed, baseMaxHealth = 110, levelMaxHealth = 33, baseRegen = 1, levelRegen = 0.2f, baseMaxShield, levelMaxShield,
            baseMoveSpeed = 7, levelMoveSpeed, baseAcceleration = 80, baseJumpPower = 15, levelJumpPower, baseDamage = 12, levelDamage = 2.4f,
            baseAttackSpeed = 1, levelAttackSpeed, baseCrit = 1, levelCrit, baseArmor, levelArmor, sprintingSpeedMultiplier = 1.45f;
        public int baseJumpCount = 1;
        public Transform aimOriginTransform;
        public HullClassification hullClassification;
        public Texture portraitIcon;
        public GameObject currentVehicle;
        public uint skinIndex;
        public Color bodyColor;
        public float level = 1;

        readonly Dictionary<BuffDef, int> buffs = new Dictionary<BuffDef, int>();
        readonly List<TimedBuff> timedBuffs = new List<TimedBuff>();
        bool sprinting;

        public float maxHealth { get; private set; }
        public float maxShield { get; private set; }
        public float damage { get; private set; }
        public float attackSpeed { get; private set; }
        public float moveSpeed { get; private set; }
        public float crit { get; private set; }
        public float jumpPower { get; private set; }
        public HealthComponent healthComponent { get; private set; }
        public InputBankTest inputBank { get; private set; }
        public SkillLocator skillLocator { get; private set; }
        public ModelLocator modelLocator { get; private set; }
        public TeamComponent teamComponent { get; private set; }
        public Inventory inventory { get; private set; }
        public bool hasEffectiveAuthority => Util.HasEffectiveAuthority(gameObject);
        public bool isSprinting { get => sprinting; set { sprinting = value; RecalculateStats(); } }
        public Vector3 footPosition => transform.position + Vector3.down * CharacterMotor.halfHeight;
        public Vector3 aimOrigin => aimOriginTransform ? aimOriginTransform.position : transform.position;

        void Awake()
        {
            healthComponent = GetComponent<HealthComponent>();
            inputBank = GetComponent<InputBankTest>();
            skillLocator = GetComponent<SkillLocator>();
            modelLocator = GetComponent<ModelLocator>();
            teamComponent = GetComponent<TeamComponent>();
            inventory = GetComponent<Inventory>();
            RecalculateStats();
        }

        void FixedUpdate()
        {
            foreach (TimedBuff t in timedBuffs.ToList())
                if ((t.timer -= Time.fixedDeltaTime) <= 0)
                {
                    timedBuffs.Remove(t);
                    SetBuffCount(t.buffDef, GetBuffCount(t.buffDef) - 1);
                }
        }

        public int GetBuffCount(BuffDef buffDef) => buffDef && buffs.TryGetValue(buffDef, out int n) ? n : 0;
        public bool HasBuff(BuffDef buffDef) => GetBuffCount(buffDef) > 0;
        public void AddBuff(BuffDef buffDef) => SetBuffCount(buffDef, GetBuffCount(buffDef) + 1);

        // A stacking buff gets a stack with its own timer; a non-stacking one keeps the longer timer.
        public void AddTimedBuff(BuffDef buffDef, float duration)
        {
            TimedBuff existing = timedBuffs.FirstOrDefault(t => t.buffDef == buffDef);
            if (!buffDef.canStack && existing != null) existing.timer = Mathf.Max(existing.timer, duration);
            else AddStack(buffDef, duration);
        }

        // At maxStacks the stack closest to running out is refreshed instead.
        public void AddTimedBuff(BuffDef buffDef, float duration, int maxStacks)
        {
            if (GetBuffCount(buffDef) < maxStacks) { AddStack(buffDef, duration); return; }
            TimedBuff oldest = timedBuffs.Where(t => t.buffDef == buffDef).OrderBy(t => t.timer).FirstOrDefault();
            if (oldest != null) oldest.timer = duration;
        }

        void AddStack(BuffDef buffDef, float duration)
        {
            timedBuffs.Add(new TimedBuff { buffDef = buffDef, timer = duration });
            AddBuff(buffDef);
        }

        void SetBuffCount(BuffDef buffDef, int count)
        {
            buffs[buffDef] = count;
            RecalculateStats();
        }

        /// <summary>
        /// The stat hook runs first with fresh args, and only its attack speed and move speed terms
        /// are used; the game's stat pass also applies items, armor, regen and most buffs.
        /// </summary>
        public void RecalculateStats()
        {
            var args = new R2API.RecalculateStatsAPI.StatHookEventArgs();
            R2API.RecalculateStatsAPI.Invoke(this, args);
            float levels = level - 1;
            maxHealth = baseMaxHealth + levelMaxHealth * levels;
            maxShield = baseMaxShield + levelMaxShield * levels;
            damage = baseDamage + levelDamage * levels;
            crit = baseCrit + levelCrit * levels;
            jumpPower = baseJumpPower + levelJumpPower * levels;
            attackSpeed = (baseAttackSpeed + levelAttackSpeed * levels) * (1 + args.attackSpeedMultAdd);
            moveSpeed = (baseMoveSpeed + levelMoveSpeed * levels) * (1 + args.moveSpeedMultAdd)
                * (isSprinting ? sprintingSpeedMultiplier : 1) * (HasBuff(BuffCatalog.slow50) ? 0.5f : 1);
        }
    }

    public class HealthComponent : MonoBehaviour
    {
        public float health, shield, barrier, magnetiCharge, globalDeathEventChanceCoefficient = 1f;
        public CharacterBody body;
        public bool dontShowHealthbar;
        public bool alive => health > 0;
        public float fullHealth => body ? body.maxHealth : health;
        public float fullShield => body ? body.maxShield : 0;
        public float fullCombinedHealth => fullHealth + fullShield;
        public float combinedHealth => health + shield + barrier;
        public float Networkshield { get => shield; set => shield = value; }
        public float Networkbarrier { get => barrier; set => barrier = value; }

        void Awake() { body = GetComponent<CharacterBody>(); }

        public void TakeDamage(DamageInfo damageInfo) => On.RoR2.HealthComponent.Run(this, damageInfo);

        // The game's own damage step: a crit doubles it, then barrier, shield and health take it in turn.
        internal void TakeDamageCore(DamageInfo damageInfo)
        {
            if (!alive) return;
            // Armor, the proc coefficient and every damage type flag but SlowOnHit change nothing
            // here, unlike the game, whose damage step also reduces damage by the target's armor.
            float amount = damageInfo.damage * (damageInfo.crit ? 2 : 1), left = amount;
            float fromBarrier = Mathf.Min(barrier, left); barrier -= fromBarrier; left -= fromBarrier;
            float fromShield = Mathf.Min(shield, left); shield -= fromShield; left -= fromShield;
            health = Mathf.Max(0, health - left);
            Debug.Log($"{name} takes {amount:0.##} damage{(damageInfo.crit ? " (critical)" : "")}, health {health:0.##}/{fullHealth:0.##}");
            if ((damageInfo.damageType & DamageType.SlowOnHit) != 0 && body) body.AddTimedBuff(BuffCatalog.slow50, 2f);
            if (!alive) Die();
        }

        // A dead body's hurtboxes stop taking hits and blocking rays, as in the game.
        void Die()
        {
            Debug.Log($"{name} dies");
            foreach (HurtBox hurtBox in GetComponentsInChildren<HurtBox>(true)) hurtBox.GetComponent<Collider>().enabled = false;
        }

        public void AddBarrier(float value)
        {
            if (alive) barrier = Mathf.Min(barrier + value, fullCombinedHealth);
        }

        /// <summary>
        /// Health is set straight to zero here, and the killer, inflictor and damage type arguments
        /// are ignored. The game's Suicide deals damage credited to the killer, so damage hooks see
        /// it; this stub's Suicide never calls them.
        /// </summary>
        public void Suicide(GameObject killerOverride = null, GameObject inflictorOverride = null, DamageType damageType = DamageType.Generic)
        {
            if (!alive) return;
            health = 0;
            Die();
        }
    }

    public class HurtBoxGroup : MonoBehaviour { public HurtBox mainHurtBox; public int bullseyeCount; public HurtBox[] hurtBoxes; }

    public class HurtBox : MonoBehaviour
    {
        public enum DamageModifier { Normal, SniperTarget, Weak, Barrier }
        internal static readonly List<HurtBox> all = new List<HurtBox>();
        public HealthComponent healthComponent;
        public bool isBullseye;
        public DamageModifier damageModifier;
        public HurtBoxGroup hurtBoxGroup;
        public int indexInGroup;
        public HurtBox() { all.Add(this); }
        public TeamIndex teamIndex => healthComponent ? TeamComponent.GetObjectTeam(healthComponent.gameObject) : TeamIndex.None;
        internal Vector3 center => GetComponent<SphereCollider>() is SphereCollider s ? transform.TransformPoint(s.center) : transform.position;
        internal float reach => GetComponent<SphereCollider>() is SphereCollider s ? s.radius : 0;

        // The live hurtboxes of living bodies on other teams than the given one.
        internal static IEnumerable<HurtBox> Enemies(TeamIndex team) => all.Where(h => h && h.gameObject.activeInHierarchy
            && h.healthComponent && h.healthComponent.alive && h.teamIndex != team).ToList();
    }

    public class CharacterDirection : MonoBehaviour
    {
        public Vector3 moveVector;
        public Transform targetTransform, overrideAnimatorForwardTransform;
        public RootMotionAccumulator rootMotionAccumulator;
        public Animator modelAnimator;
        public bool driveFromRootRotation;
        public float turnSpeed = 360f;
    }
    public class RootMotionAccumulator : MonoBehaviour { }

    // Moves the body by its walk input, velocity and root motion each fixed step, with gravity
    // and a floor under the feet: terrain below them, else y = 0.
    public class CharacterMotor : MonoBehaviour, KinematicCharacterController.ICharacterController
    {
        internal const float halfHeight = 0.9f, gravity = 30f;
        public float walkSpeedPenaltyCoefficient = 1f, mass = 100f, airControl = 0.25f;
        public CharacterDirection characterDirection;
        public bool muteWalkMotion, disableAirControlUntilCollision, generateParametersOnAwake;
        public Vector3 velocity, moveDirection, rootMotion;
        public bool isGrounded { get; private set; } = true;
        CharacterBody body;

        void Awake() { body = GetComponent<CharacterBody>(); }

        /// <summary>
        /// The game moves bodies through a kinematic controller that collides with walls and
        /// slopes. Here the only thing that blocks motion is the vertical floor check, so bodies
        /// pass through walls.
        /// </summary>
        void FixedUpdate()
        {
            if (!isGrounded) velocity.y -= gravity * Time.fixedDeltaTime;
            transform.position += (moveDirection * body.moveSpeed + velocity) * Time.fixedDeltaTime + rootMotion;
            rootMotion = Vector3.zero;
            float floor = Physics.Raycast(new Ray(body.footPosition + Vector3.up * 0.5f, Vector3.down), out RaycastHit ground, 1e4f, LayerIndex.world.mask) ? Mathf.Max(0, ground.point.y) : 0;
            float foot = body.footPosition.y - floor;
            isGrounded = foot <= 1e-4f && velocity.y <= 0;
            if (isGrounded)
            {
                transform.position += Vector3.up * -foot;
                velocity = Vector3.zero;
            }
        }
    }

    public class InputBankTest : MonoBehaviour
    {
        public struct ButtonState
        {
            public bool down, wasDown;
            public bool justPressed => down && !wasDown;
            public void PushState(bool newState) { wasDown = down; down = newState; }
        }
        public ButtonState skill1, skill2, skill3, skill4, jump, sprint;
        public Vector3 moveVector, aimDirection = Vector3.forward;
        public Vector3 aimOrigin => GetComponent<CharacterBody>() is CharacterBody body && body ? body.aimOrigin : transform.position;
        public Ray GetAimRay() => new Ray(aimOrigin, aimDirection);
    }

    public class CharacterCameraParams : ScriptableObject { }
    public class CameraTargetParams : MonoBehaviour
    {
        public CharacterCameraParams cameraParams;
        public Transform cameraPivotTransform;
        public Vector2 recoil;
        public bool dontRaycastToPivot;
    }

    public class ModelLocator : MonoBehaviour
    {
        public Transform modelTransform, modelBaseTransform;
        public bool dontReleaseModelOnDeath, autoUpdateModelTransform = true, dontDetatchFromParent, noCorpse, normalizeToFloor, preserveModel;
    }

    public class TemporaryOverlay : MonoBehaviour { }
    public class CharacterModel : MonoBehaviour
    {
        [Serializable]
        public struct RendererInfo
        {
            public Renderer renderer;
            public Material defaultMaterial;
            public UnityEngine.Rendering.ShadowCastingMode defaultShadowCastingMode;
            public bool ignoreOverlays;
        }
        public CharacterBody body;
        public RendererInfo[] baseRendererInfos = new RendererInfo[0];
        public bool autoPopulateLightInfos;
        public int invisibilityCount;
        public List<TemporaryOverlay> temporaryOverlays = new List<TemporaryOverlay>();
        public SkinnedMeshRenderer mainSkinnedMeshRenderer;
    }

    public class SkinDef : ScriptableObject
    {
        [Serializable] public struct MeshReplacement { public Renderer renderer; public Mesh mesh; }
        public string nameToken;
        public GameObject rootObject;
        public CharacterModel.RendererInfo[] rendererInfos;
        public MeshReplacement[] meshReplacements;
    }
    public class ModelSkinController : MonoBehaviour { public SkinDef[] skins; }

    public class SfxLocator : MonoBehaviour { public string deathSound, barkSound, openSound, landingSound, fallDamageSound, aliveLoopStart, aliveLoopStop; }
    public class FootstepHandler : MonoBehaviour
    {
        public string baseFootstepString, sprintFootstepOverrideString;
        public bool enableFootstepDust;
        public GameObject footstepDustPrefab;
    }
    public class CharacterDeathBehavior : MonoBehaviour { public EntityStateMachine deathStateMachine; public SerializableEntityStateType deathState; }
    public class NetworkStateMachine : MonoBehaviour { public EntityStateMachine[] stateMachines; }
    public class UnlockableDef : ScriptableObject { }
    public class SurvivorDef : ScriptableObject
    {
        public string cachedName, descriptionToken, outroFlavorToken, mainEndingEscapeFailureFlavorToken;
        public UnlockableDef unlockableDef;
        public Color primaryColor;
        public GameObject bodyPrefab, displayPrefab;
        public float desiredSortPosition;
    }
    public class CharacterMaster : MonoBehaviour { public GameObject bodyPrefab; }

    public class SkillLocator : MonoBehaviour
    {
        [Serializable] public struct PassiveSkill { public bool enabled; public string skillNameToken, skillDescriptionToken; public Sprite icon; }
        public PassiveSkill passiveSkill;
        public GenericSkill primary, secondary, utility, special;
    }

    public class GenericSkill : MonoBehaviour
    {
        public enum SkillOverridePriority { Default, Loadout, Upgrade, Replacement, Contextual, Network }
        public SkillFamily _skillFamily;
        public int stock;
        float rechargeStopwatch;
        readonly List<(object source, SkillDef skillDef, SkillOverridePriority priority)> overrides = new List<(object, SkillDef, SkillOverridePriority)>();

        public SkillDef defaultSkillDef => _skillFamily ? _skillFamily.defaultSkillDef : null;
        public SkillDef skillDef { get; private set; }
        public int maxStock => skillDef ? skillDef.baseMaxStock : 0;
        public bool mustKeyPress => skillDef && skillDef.mustKeyPress;
        public string skillNameToken => skillDef ? skillDef.skillNameToken : null;
        public EntityStateMachine stateMachine => skillDef ? EntityStateMachine.FindByCustomName(gameObject, skillDef.activationStateMachineName) : null;

        void Awake()
        {
            Apply();
            stock = maxStock;
        }

        void FixedUpdate()
        {
            if (!skillDef || stock >= maxStock) return;
            rechargeStopwatch += Time.fixedDeltaTime;
            if (rechargeStopwatch < skillDef.baseRechargeInterval) return;
            rechargeStopwatch = 0;
            stock = Math.Min(maxStock, stock + skillDef.rechargeStock);
        }

        public void SetSkillOverride(object source, SkillDef skillDef, SkillOverridePriority priority)
        {
            if (!overrides.Contains((source, skillDef, priority))) overrides.Add((source, skillDef, priority));
            Apply();
        }

        public void UnsetSkillOverride(object source, SkillDef skillDef, SkillOverridePriority priority)
        {
            overrides.Remove((source, skillDef, priority));
            Apply();
        }

        // The highest-priority override wins, else the default; a def that asks for it is restocked.
        void Apply()
        {
            SkillDef next = overrides.OrderByDescending(o => o.priority).Select(o => o.skillDef).FirstOrDefault() ?? defaultSkillDef;
            if (next == skillDef) return;
            skillDef = next;
            rechargeStopwatch = 0;
            stock = skillDef && skillDef.fullRestockOnAssign ? maxStock : Math.Min(stock, maxStock);
        }

        public bool IsReady() => skillDef && skillDef.IsReady(this);
        public bool ExecuteIfReady()
        {
            if (!skillDef || !skillDef.CanExecute(this)) return false;
            skillDef.OnExecute(this);
            return true;
        }
    }

    public class EntityStateMachine : MonoBehaviour
    {
        public string customName;
        public SerializableEntityStateType initialStateType, mainStateType;
        public EntityState state { get; private set; }
        EntityState nextState;

        public static EntityStateMachine FindByCustomName(GameObject go, string customName) =>
            go.GetComponents<EntityStateMachine>().FirstOrDefault(m => m.customName == customName);

        void Start() => SetState((initialStateType.stateType != null ? initialStateType : mainStateType).Instantiate());
        void FixedUpdate()
        {
            if (nextState != null) SetState(nextState);
            state?.FixedUpdate();
        }
        void Update()
        {
            if (nextState != null) SetState(nextState);
            state?.Update();
        }
        void OnDestroy() => state?.OnExit();

        public void SetNextState(EntityState newNextState)
        {
            newNextState.outer = this;
            nextState = newNextState;
        }
        public void SetNextStateToMain() => SetNextState(mainStateType.Instantiate());
        public bool HasPendingState() => nextState != null;
        public bool CanInterruptState(InterruptPriority priority) => (nextState ?? state) == null || (nextState ?? state).GetMinimumInterruptPriority() <= priority;
        public bool SetInterruptState(EntityState newNextState, InterruptPriority priority)
        {
            if (!CanInterruptState(priority)) return false;
            SetNextState(newNextState);
            return true;
        }
        public void SetState(EntityState newState)
        {
            nextState = null;
            newState.outer = this;
            state?.OnExit();
            state = newState;
            state.OnEnter();
        }
    }

    public class ChildLocator : MonoBehaviour
    {
        [Serializable] public struct NameTransformPair { public string name; public Transform transform; }
        public NameTransformPair[] transformPairs = new NameTransformPair[0];
        public Transform FindChild(string childName) => transformPairs.FirstOrDefault(p => p.name == childName).transform;
    }

    public class SkateSparks : MonoBehaviour
    {
        public float maxStress, minStressForEmission, overspeedStressCoefficient, accelerationStressCoefficient, perpendicularTravelStressCoefficient, maxEmissionRate, landingStress;
        public ParticleSystem leftParticleSystem, rightParticleSystem;
    }

    /// <summary>
    /// This stub wraps System.Random rather than the xoroshiro128+ generator, so a given seed gives
    /// a different sequence than in the game.
    /// </summary>
    public class Xoroshiro128Plus
    {
        readonly System.Random random;
        public Xoroshiro128Plus(int seed) { random = new System.Random(seed); }
        public int RangeInt(int minInclusive, int maxExclusive) => random.Next(minInclusive, maxExclusive);
        public float nextNormalizedFloat => (float)random.NextDouble();
    }
    public static class RoR2Application { public static Xoroshiro128Plus rng = new Xoroshiro128Plus(1); }

    public static class Util
    {
        /// <summary>
        /// Any object that is not null counts as having authority in this stub, unlike the game,
        /// which checks authority through the network identity.
        /// </summary>
        public static bool HasEffectiveAuthority(NetworkIdentity networkIdentity) => networkIdentity;
        public static bool HasEffectiveAuthority(GameObject gameObject) => gameObject;
        public static bool CheckRoll(float percentChance) => RoR2Application.rng.nextNormalizedFloat * 100f < percentChance;
    }

    public static class PauseManager { public static bool isPaused; }
    public static class CameraRigController
    {
        /// <summary>
        /// The ray is always returned unchanged with no extra distance. The game can move the aim
        /// ray's start to the camera when that applies.
        /// </summary>
        public static Ray ModifyAimRayIfApplicable(Ray originalAimRay, GameObject target, out float extraRaycastDistance)
        {
            extraRaycastDistance = 0;
            return originalAimRay;
        }
    }

    public struct LayerIndex
    {
        public int intVal;
        public LayerMask mask => 1 << intVal;
        /// <summary>
        /// These layer numbers are fixed here, whereas the game looks each layer up by its name.
        /// </summary>
        public static readonly LayerIndex world = new LayerIndex { intVal = 11 };
        public static readonly LayerIndex projectile = new LayerIndex { intVal = 14 };
        public static readonly LayerIndex entityPrecise = new LayerIndex { intVal = 22 };
    }

    public static class Language
    {
        public static string GetString(string token) => token != null && R2API.LanguageAPI.strings.TryGetValue(token, out string s) ? s : token;
    }

    public class Indicator
    {
        public bool active;
        public Transform targetTransform;
        /// <summary>
        /// Both arguments are ignored and nothing is drawn. The game's Indicator shows its
        /// visualizer prefab on the target while it is active.
        /// </summary>
        public Indicator(GameObject owner, GameObject visualizerPrefab) { }
    }

    // Tracks the nearest living enemy hurtbox within maxTrackingDistance and maxTrackingAngle of the aim.
    public class HuntressTracker : MonoBehaviour
    {
        public float maxTrackingDistance = 20f, maxTrackingAngle = 20f;
        public HurtBox trackingTarget;
        public Indicator indicator;

        void Awake() { indicator = new Indicator(gameObject, null); }
        public void OnEnable() { indicator.active = true; }
        public void OnDisable() { indicator.active = false; }

        void FixedUpdate()
        {
            Ray aim = GetComponent<InputBankTest>().GetAimRay();
            trackingTarget = HurtBox.Enemies(TeamComponent.GetObjectTeam(gameObject))
                .Where(h => Vector3.Distance(h.center, aim.origin) <= maxTrackingDistance && Vector3.Angle(aim.direction, h.center - aim.origin) <= maxTrackingAngle)
                .OrderBy(h => Vector3.Distance(h.center, aim.origin)).FirstOrDefault();
            indicator.targetTransform = trackingTarget ? trackingTarget.transform : null;
        }
    }
}

namespace RoR2.Skills
{
    public class SkillDef : ScriptableObject
    {
        public SerializableEntityStateType activationState;
        public string activationStateMachineName, skillDescriptionToken, skillName, skillNameToken;
        public int baseMaxStock = 1, rechargeStock = 1, requiredStock = 1, stockToConsume = 1;
        public float baseRechargeInterval = 1f;
        public bool beginSkillCooldownOnSkillEnd, canceledFromSprinting, fullRestockOnAssign = true, isCombatSkill = true, mustKeyPress, cancelSprintingOnActivation = true;
        public InterruptPriority interruptPriority = InterruptPriority.Any;
        public Sprite icon;
        public string[] keywordTokens;

        public virtual bool IsReady(GenericSkill skillSlot) => skillSlot.stock >= requiredStock;
        public virtual bool CanExecute(GenericSkill skillSlot)
        {
            EntityStateMachine machine = skillSlot.stateMachine;
            return IsReady(skillSlot) && machine && !machine.HasPendingState() && machine.CanInterruptState(interruptPriority);
        }
        // Enters the activation state on the named machine, spending stock only when it goes in.
        public virtual void OnExecute(GenericSkill skillSlot)
        {
            EntityState state = activationState.Instantiate();
            if (state is BaseSkillState skillState) skillState.activatorSkillSlot = skillSlot;
            if (skillSlot.stateMachine.SetInterruptState(state, interruptPriority)) skillSlot.stock -= stockToConsume;
        }
    }

    public class SkillFamily : ScriptableObject
    {
        [Serializable] public struct Variant { public SkillDef skillDef; }
        public Variant[] variants = new Variant[0];
        public uint defaultVariantIndex;
        public SkillDef defaultSkillDef => variants.Length > defaultVariantIndex ? variants[defaultVariantIndex].skillDef : null;
    }
}
