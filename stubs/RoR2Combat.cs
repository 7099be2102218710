// Stand-in for the game's entity states, attacks, effects, orbs, projectiles and HUD: not the game.
// Plain C# that moves states, fires rays and blasts, runs orbs and projectiles, and reports through Debug.Log.
using System;
using System.Collections.Generic;
using System.Linq;
using RoR2;
using UnityEngine;

namespace EntityStates
{
    public enum InterruptPriority { Any, Skill, PrioritySkill, Pain, Stun, Frozen, Vehicle, Death }

    public struct SerializableEntityStateType
    {
        public Type stateType;
        public SerializableEntityStateType(Type stateType) { this.stateType = stateType; }
        internal EntityState Instantiate() => (EntityState)Activator.CreateInstance(stateType, true);
    }

    public class EntityState
    {
        public EntityStateMachine outer;
        public float fixedAge, age;
        protected GameObject gameObject => outer.gameObject;
        protected Transform transform => outer.transform;
        protected CharacterBody characterBody => GetComponent<CharacterBody>();
        protected SkillLocator skillLocator => GetComponent<SkillLocator>();
        protected TeamComponent teamComponent => GetComponent<TeamComponent>();
        protected InputBankTest inputBank => GetComponent<InputBankTest>();
        protected CharacterMotor characterMotor => GetComponent<CharacterMotor>();
        protected ModelLocator modelLocator => GetComponent<ModelLocator>();
        protected bool isAuthority => Util.HasEffectiveAuthority(gameObject);

        public virtual void OnEnter() { }
        public virtual void OnExit() { }
        public virtual void FixedUpdate() { fixedAge += Time.fixedDeltaTime; }
        public virtual void Update() { age += Time.deltaTime; }
        public virtual InterruptPriority GetMinimumInterruptPriority() => InterruptPriority.Any;

        protected T GetComponent<T>() => gameObject.GetComponent<T>();
        protected Transform GetModelTransform() => modelLocator ? modelLocator.modelTransform : null;
        protected Animator GetModelAnimator() => GetModelTransform() ? GetModelTransform().GetComponent<Animator>() : null;
        protected ChildLocator GetModelChildLocator() => GetModelTransform() ? GetModelTransform().GetComponent<ChildLocator>() : null;
        protected Transform FindModelChild(string childName) => GetModelChildLocator() ? GetModelChildLocator().FindChild(childName) : null;
        /// <summary>
        /// Only plays the state by name on the model's Animator, ignoring layerName,
        /// playbackRateParam and duration, whereas the game plays it on the named layer and sets
        /// the rate parameter so the clip lasts duration.
        /// </summary>
        protected void PlayAnimation(string layerName, string animationStateName, string playbackRateParam, float duration)
        {
            if (GetModelAnimator()) GetModelAnimator().Play(animationStateName);
        }
    }

    public class BaseState : EntityState
    {
        protected float damageStat, attackSpeedStat, critStat, moveSpeedStat;
        public override void OnEnter()
        {
            base.OnEnter();
            if (!characterBody) return;
            damageStat = characterBody.damage;
            attackSpeedStat = characterBody.attackSpeed;
            critStat = characterBody.crit;
            moveSpeedStat = characterBody.moveSpeed;
        }
        protected Ray GetAimRay() => inputBank ? inputBank.GetAimRay() : new Ray(transform.position, transform.forward);
        /// <summary>
        /// Always adds the two maximum values and ignores the minimums, where the game picks a
        /// random recoil between each minimum and maximum.
        /// </summary>
        protected void AddRecoil(float verticalMin, float verticalMax, float horizontalMin, float horizontalMax)
        {
            if (GetComponent<CameraTargetParams>()) GetComponent<CameraTargetParams>().recoil += new Vector2(horizontalMax, verticalMax);
        }
        protected bool RollCrit() => Util.CheckRoll(critStat);
    }

    public class BaseSkillState : BaseState { public GenericSkill activatorSkillSlot; }
    public class Idle : EntityState { }
    public class GenericCharacterDeath : EntityState { }

    // Moves the body from its input, jumps on a fresh jump press and runs each skill slot from its button.
    public class GenericCharacterMain : BaseState
    {
        public override void FixedUpdate()
        {
            base.FixedUpdate();
            if (!isAuthority) return;
            HandleMovements();
            ProcessJump();
            PerformInputs();
        }
        public virtual void HandleMovements()
        {
            characterMotor.moveDirection = inputBank.moveVector;
            if (GetComponent<CharacterDirection>()) GetComponent<CharacterDirection>().moveVector = inputBank.moveVector;
        }
        public virtual void ProcessJump()
        {
            if (inputBank.jump.justPressed && characterMotor.isGrounded) characterMotor.velocity.y = characterBody.jumpPower;
        }
        protected virtual void PerformInputs()
        {
            HandleSkill(skillLocator.primary, inputBank.skill1);
            HandleSkill(skillLocator.secondary, inputBank.skill2);
            HandleSkill(skillLocator.utility, inputBank.skill3);
            HandleSkill(skillLocator.special, inputBank.skill4);
        }
        static void HandleSkill(GenericSkill slot, InputBankTest.ButtonState button)
        {
            if (slot && button.down && (!slot.mustKeyPress || button.justPressed)) slot.ExecuteIfReady();
        }
    }
}

namespace RoR2
{
    public enum AttackerFiltering { Default, AlwaysHit, NeverHitSelf, AlwaysHitSelf }
    public enum EffectIndex { Invalid = -1 }

    public class EffectData
    {
        public Vector3 origin, start;
        public Quaternion rotation = Quaternion.identity;
        public float scale = 1f;
    }

    public class EffectComponent : MonoBehaviour
    {
        public string soundName;
        public EffectData effectData;
        void Start() => AkSoundEngine.PostEvent(soundName, gameObject);
    }

    public static class EffectCatalog
    {
        internal static readonly List<GameObject> effects = new List<GameObject>();
        public static EffectIndex FindEffectIndexFromPrefab(GameObject prefab) => (EffectIndex)effects.IndexOf(prefab);
    }

    public static class EffectManager
    {
        /// <summary>
        /// transmit is ignored: the effect is only spawned locally and logged, with nothing sent
        /// over the network.
        /// </summary>
        public static void SpawnEffect(GameObject effectPrefab, EffectData effectData, bool transmit)
        {
            if (!effectPrefab) return;
            Debug.Log($"effect {effectPrefab.name} at {effectData.origin}");
            GameObject effect = UnityEngine.Object.Instantiate(effectPrefab, effectData.origin, effectData.rotation);
            if (effect.GetComponent<EffectComponent>()) effect.GetComponent<EffectComponent>().effectData = effectData;
        }
        internal static void SpawnEffect(EffectIndex index, EffectData effectData) =>
            SpawnEffect(index == EffectIndex.Invalid ? null : EffectCatalog.effects[(int)index], effectData, true);
    }

    public class DestroyOnTimer : MonoBehaviour
    {
        public float duration = 1f;
        float age;
        void FixedUpdate()
        {
            if ((age += Time.fixedDeltaTime) >= duration) UnityEngine.Object.Destroy(gameObject);
        }
    }
    public class Tracer : MonoBehaviour { public Transform startTransform; }
    public class BeamPointsFromTransforms : MonoBehaviour { public Transform[] pointTransforms = new Transform[0]; }

    public class ObjectScaleCurve : MonoBehaviour
    {
        public AnimationCurve overallCurve;
        public bool useOverallCurveOnly;
        public float timeMax = 1f;
        float time;
        Vector3 baseScale;
        void Awake() { baseScale = transform.localScale; }
        /// <summary>
        /// overallCurve is always applied to every axis whatever useOverallCurveOnly says, and the
        /// per-axis curves of the game's component are absent in this stub.
        /// </summary>
        void Update() => transform.localScale = baseScale * overallCurve.Evaluate((time += Time.deltaTime) / timeMax);
    }

    // Rays of the given radius against hurtboxes and terrain, nearest first; each other-team body
    // is hit once, and a hit on a layer in stopperMask ends the bullet.
    public class BulletAttack
    {
        public GameObject owner, weapon, tracerEffectPrefab, hitEffectPrefab;
        public Vector3 origin, aimVector;
        public float minSpread, maxSpread, damage, force, maxDistance = 200f, radius, procCoefficient = 1f;
        public uint bulletCount = 1;
        public LayerMask stopperMask = LayerIndex.world.mask | LayerIndex.entityPrecise.mask;
        public string muzzleName;
        public bool isCrit, smartCollision;
        public DamageType damageType;
        public ProcChainMask procChainMask;
        public DamageColorIndex damageColorIndex;

        public void Fire()
        {
            TeamIndex team = TeamComponent.GetObjectTeam(owner);
            Vector3 side = Vector3.Cross(Vector3.up, aimVector).normalized, up = Vector3.Cross(aimVector, side);
            for (uint i = 0; i < bulletCount; i++)
            {
                float spread = minSpread + (maxSpread - minSpread) * RoR2Application.rng.nextNormalizedFloat, turn = 360f * RoR2Application.rng.nextNormalizedFloat;
                Vector3 direction = Quaternion.AngleAxis(spread, Quaternion.AngleAxis(turn, aimVector) * (side == Vector3.zero ? Vector3.right : up)) * aimVector;
                var ray = new Ray(origin, direction);
                Vector3 end = ray.GetPoint(maxDistance);
                var struck = new HashSet<HealthComponent>();
                foreach (RaycastHit hit in Physics.RaycastAll(ray, maxDistance, LayerIndex.world.mask | LayerIndex.entityPrecise.mask, radius))
                {
                    HurtBox hurtBox = hit.collider.GetComponent<HurtBox>();
                    if (hurtBox && (hurtBox.teamIndex == team || !hurtBox.healthComponent || !hurtBox.healthComponent.alive || !struck.Add(hurtBox.healthComponent))) continue;
                    if (hurtBox) hurtBox.healthComponent.TakeDamage(new DamageInfo
                    {
                        damage = damage, crit = isCrit, attacker = owner, inflictor = weapon, position = hit.point, force = direction * force,
                        procChainMask = procChainMask, procCoefficient = procCoefficient, damageType = damageType, damageColorIndex = damageColorIndex,
                    });
                    EffectManager.SpawnEffect(hitEffectPrefab, new EffectData { origin = hit.point }, true);
                    if ((stopperMask & (1 << hit.collider.gameObject.layer)) != 0) { end = hit.point; break; }
                }
                Transform muzzle = owner.GetComponent<ModelLocator>()?.modelTransform?.GetComponent<ChildLocator>()?.FindChild(muzzleName);
                EffectManager.SpawnEffect(tracerEffectPrefab, new EffectData { origin = end, start = muzzle ? muzzle.position : origin }, true);
            }
        }
    }

    // Every other-team body touching the sphere is hit once.
    public class BlastAttack
    {
        public enum FalloffModel { None, Linear, SweetSpot }
        public struct Result { public int hitCount; }
        public GameObject attacker, inflictor;
        public float baseDamage, baseForce, procCoefficient = 1f, radius;
        public bool crit;
        public DamageType damageType;
        /// <summary>
        /// Stored but never applied in this stub: every hit takes the full baseDamage, whereas the
        /// game's Linear and SweetSpot models lower damage with distance from the centre.
        /// </summary>
        public FalloffModel falloffModel;
        public Vector3 position;
        public AttackerFiltering attackerFiltering;
        public EffectIndex impactEffect = EffectIndex.Invalid;
        public TeamIndex teamIndex;
        public ProcChainMask procChainMask;

        public Result Fire()
        {
            var struck = new HashSet<HealthComponent>();
            foreach (HurtBox hurtBox in HurtBox.Enemies(teamIndex))
            {
                if (Vector3.Distance(hurtBox.center, position) > radius + hurtBox.reach || !struck.Add(hurtBox.healthComponent)) continue;
                if (attackerFiltering == AttackerFiltering.NeverHitSelf && hurtBox.healthComponent.gameObject == attacker) continue;
                hurtBox.healthComponent.TakeDamage(new DamageInfo
                {
                    damage = baseDamage, crit = crit, attacker = attacker, inflictor = inflictor ?? attacker, position = hurtBox.center,
                    force = (hurtBox.center - position).normalized * baseForce, procChainMask = procChainMask, procCoefficient = procCoefficient, damageType = damageType,
                });
                EffectManager.SpawnEffect(impactEffect, new EffectData { origin = hurtBox.center });
            }
            return new Result { hitCount = struck.Count };
        }
    }
}

namespace RoR2.Orbs
{
    public class Orb
    {
        public Vector3 origin;
        public HurtBox target;
        public float duration;
        internal float arrivalTime;
        public virtual void Begin() { }
        public virtual void OnArrival() { }
    }

    public class LightningOrb : Orb
    {
        public float damageValue, procCoefficient = 1f, range = 20f;
        public bool isCrit;
        public int bouncesRemaining;
        public TeamIndex teamIndex;
        public GameObject attacker, inflictor;
        public List<HealthComponent> bouncedObjects = new List<HealthComponent>();
        public ProcChainMask procChainMask;
        public DamageColorIndex damageColorIndex;
        public DamageType damageType;

        public override void Begin() { duration = 0.1f; }

        public override void OnArrival()
        {
            if (!target || !target.healthComponent) return;
            target.healthComponent.TakeDamage(new DamageInfo
            {
                damage = damageValue, crit = isCrit, attacker = attacker, inflictor = inflictor, position = target.transform.position,
                procChainMask = procChainMask, procCoefficient = procCoefficient, damageType = damageType, damageColorIndex = damageColorIndex,
            });
            if (bouncesRemaining <= 0) return;
            var next = (LightningOrb)MemberwiseClone();
            next.origin = target.transform.position;
            next.bouncesRemaining--;
            next.target = next.PickNextTarget(next.origin);
            if (next.target) OrbManager.instance.AddOrb(next);
        }

        // The nearest other-team living hurtbox within range whose body has not been hit yet.
        public HurtBox PickNextTarget(Vector3 position)
        {
            HurtBox next = HurtBox.Enemies(teamIndex).Where(h => !bouncedObjects.Contains(h.healthComponent) && Vector3.Distance(h.center, position) <= range)
                .OrderBy(h => Vector3.Distance(h.center, position)).FirstOrDefault();
            if (next) bouncedObjects.Add(next.healthComponent);
            return next;
        }
    }

    // Runs orbs: Begin when added, OnArrival once their duration is up.
    public class OrbManager : MonoBehaviour
    {
        static OrbManager current;
        readonly List<Orb> orbs = new List<Orb>();
        public static OrbManager instance => current ? current : (current = new GameObject("OrbManager").AddComponent<OrbManager>());

        public void AddOrb(Orb orb)
        {
            orb.Begin();
            orb.arrivalTime = Time.fixedTime + orb.duration;
            orbs.Add(orb);
        }

        void FixedUpdate()
        {
            foreach (Orb orb in orbs.Where(o => o.arrivalTime <= Time.fixedTime + 1e-4f).ToList())
            {
                orbs.Remove(orb);
                orb.OnArrival();
            }
        }
    }

    // Draws nothing: moves from its start to the target over its duration, then spawns endEffect.
    public class OrbEffect : MonoBehaviour
    {
        public GameObject endEffect;
        public UnityEngine.Events.UnityEvent onArrival = new UnityEngine.Events.UnityEvent();
        public float duration = 0.3f;
        public Vector3 startPosition;
        public Transform targetTransform;
        float age;

        void Start()
        {
            startPosition = transform.position;
            Debug.Log($"effect {name} from {startPosition}{(targetTransform ? " to " + targetTransform.position : "")}");
        }
        void Update()
        {
            age += Time.deltaTime;
            if (targetTransform) transform.position = startPosition + (targetTransform.position - startPosition) * Mathf.Min(1, age / duration);
            if (age < duration) return;
            EffectManager.SpawnEffect(endEffect, new EffectData { origin = transform.position }, false);
            Destroy(gameObject);
        }
    }
}

namespace RoR2.Projectile
{
    public interface IProjectileImpactBehavior { void OnProjectileImpact(ProjectileImpactInfo impactInfo); }
    public struct ProjectileImpactInfo { public Collider collider; public Vector3 estimatedPointOfImpact, estimatedImpactNormal; }

    public struct FireProjectileInfo
    {
        public GameObject projectilePrefab, owner, target;
        public Vector3 position;
        public Quaternion rotation;
        public float damage, force, speedOverride;
        public bool crit, useSpeedOverride, useFuseOverride;
        public DamageColorIndex damageColorIndex;
        public DamageType? damageTypeOverride;
        public ProcChainMask procChainMask;
    }

    public class ProjectileDamage : MonoBehaviour
    {
        public float damage, force;
        public bool crit;
        public DamageType damageType;
        public DamageColorIndex damageColorIndex;
    }
    public class ProjectileSimple : MonoBehaviour { public float desiredForwardSpeed = 20f, lifetime = 5f; }
    public class ProjectileGhostController : MonoBehaviour
    {
        public Transform authorityTransform;
        void Update()
        {
            if (!authorityTransform) { Destroy(gameObject); return; }
            transform.position = authorityTransform.position;
            transform.rotation = authorityTransform.rotation;
        }
    }

    // Flies forward each fixed step and, on touching terrain or another team's hurtbox, calls
    // every IProjectileImpactBehavior on the projectile.
    public class ProjectileController : MonoBehaviour
    {
        public GameObject owner, ghostPrefab;
        public ProcChainMask procChainMask;
        float age;

        void Start()
        {
            if (!ghostPrefab) return;
            GameObject ghost = Instantiate(ghostPrefab, transform.position, transform.rotation);
            if (ghost.GetComponent<ProjectileGhostController>()) ghost.GetComponent<ProjectileGhostController>().authorityTransform = transform;
        }

        void FixedUpdate()
        {
            var simple = GetComponent<ProjectileSimple>();
            float step = simple.desiredForwardSpeed * Time.fixedDeltaTime, radius = GetComponent<SphereCollider>() ? GetComponent<SphereCollider>().radius : 0;
            TeamIndex team = TeamComponent.GetObjectTeam(owner);
            foreach (RaycastHit hit in Physics.RaycastAll(new Ray(transform.position, transform.forward), step, LayerIndex.world.mask | LayerIndex.entityPrecise.mask, radius))
            {
                HurtBox hurtBox = hit.collider.GetComponent<HurtBox>();
                if (hurtBox && (hurtBox.teamIndex == team || !hurtBox.healthComponent || !hurtBox.healthComponent.alive)) continue;
                transform.position = hit.point;
                var info = new ProjectileImpactInfo { collider = hit.collider, estimatedPointOfImpact = hit.point, estimatedImpactNormal = hit.normal };
                foreach (IProjectileImpactBehavior behaviour in GetComponents<IProjectileImpactBehavior>()) behaviour.OnProjectileImpact(info);
                return;
            }
            transform.position += transform.forward * step;
            if ((age += Time.fixedDeltaTime) >= simple.lifetime) Destroy(gameObject);
        }
    }

    public class ProjectileSingleTargetImpact : MonoBehaviour, IProjectileImpactBehavior
    {
        public GameObject impactEffect;
        public bool destroyOnWorld = true;

        public void OnProjectileImpact(ProjectileImpactInfo impactInfo)
        {
            HurtBox hurtBox = impactInfo.collider.GetComponent<HurtBox>();
            var damage = GetComponent<ProjectileDamage>();
            if (hurtBox) hurtBox.healthComponent.TakeDamage(new DamageInfo
            {
                damage = damage.damage, crit = damage.crit, attacker = GetComponent<ProjectileController>().owner, inflictor = gameObject,
                position = impactInfo.estimatedPointOfImpact, force = transform.forward * damage.force, procChainMask = GetComponent<ProjectileController>().procChainMask,
                damageType = damage.damageType, damageColorIndex = damage.damageColorIndex,
            });
            if (!hurtBox && !destroyOnWorld) return;
            EffectManager.SpawnEffect(impactEffect, new EffectData { origin = impactInfo.estimatedPointOfImpact }, true);
            Destroy(gameObject);
        }
    }

    public class ProjectileManager
    {
        public static ProjectileManager instance = new ProjectileManager();

        /// <summary>
        /// target and useFuseOverride are ignored, and the projectile is only created locally with
        /// no networking, unlike the game's manager.
        /// </summary>
        public void FireProjectile(FireProjectileInfo info)
        {
            Debug.Log($"projectile {info.projectilePrefab.name} fired from {info.position}");
            GameObject projectile = UnityEngine.Object.Instantiate(info.projectilePrefab, info.position, info.rotation);
            var controller = projectile.GetComponent<ProjectileController>();
            controller.owner = info.owner;
            controller.procChainMask = info.procChainMask;
            var damage = projectile.GetComponent<ProjectileDamage>();
            damage.damage = info.damage;
            damage.crit = info.crit;
            damage.force = info.force;
            damage.damageColorIndex = info.damageColorIndex;
            if (info.damageTypeOverride.HasValue) damage.damageType = info.damageTypeOverride.Value;
            if (info.useSpeedOverride) projectile.GetComponent<ProjectileSimple>().desiredForwardSpeed = info.speedOverride;
        }
    }
}

namespace RoR2.UI
{
    public class HealthBar : MonoBehaviour { }
    public class HUD : MonoBehaviour
    {
        public GameObject targetBodyObject, mainUIPanel;
        void Update() => On.RoR2.UI.HUD.Run(this);
    }
}
