/*
 * Builds and registers a playable survivor on top of a copy of the Commando body when the plugin
 * loads. Awake runs a fixed chain: assets and shared prefabs are loaded first, then CreatePrefab
 * rebuilds the body around a model from the asset bundle, RegisterStates registers the entity
 * states, and RegisterCharacter adds the survivor, its skills and an AI master. The static
 * characterPrefab links these steps: CreatePrefab fills it and everything after reads it.
 * Prefabs.skateMat is also shared: CreatePrefab creates it for the skate trails and Update scrolls
 * its texture every frame.
 */
using BepInEx;
using R2API.Utils;
using RoR2;
using RoR2.UI;
using UnityEngine;
using UnityEngine.Networking;
using R2API;
using EntityStates;
using System.Collections.Generic;
using KinematicCharacterController;
using System;
using System.Linq;
using On;
using UnityEngine.AddressableAssets;
using RoR2.Orbs;

namespace Zeri
{
    /// <summary>
    /// Each listed R2API module is a hard dependency, so BepInEx loads it before this plugin and
    /// won't load this plugin without it.
    /// </summary>
    [BepInDependency("com.bepis.r2api.content_management", DependencyFlags.HardDependency)]
    [BepInDependency("com.bepis.r2api.language", DependencyFlags.HardDependency)]
    [BepInDependency("com.bepis.r2api.loadout", DependencyFlags.HardDependency)]
	[BepInDependency("com.bepis.r2api.networking", DependencyFlags.HardDependency)]
	[BepInDependency("com.bepis.r2api.prefab", DependencyFlags.HardDependency)]
	[BepInDependency("com.bepis.r2api.sound", DependencyFlags.HardDependency)]
    [BepInDependency("com.bepis.r2api.recalculatestats", DependencyFlags.HardDependency)]
    [BepInDependency("com.bepis.r2api.orb", DependencyFlags.HardDependency)]
    [BepInPlugin(MODUID, MODNAME, VERSION)]
	[NetworkCompatibility(CompatibilityLevel.EveryoneMustHaveMod, VersionStrictness.EveryoneNeedSameModVersion)]
	public class MainPlugin : BaseUnityPlugin
    {
		/// <summary>
		/// MODUID, MODNAME and VERSION feed the BepInPlugin attribute above, so they must stay
		/// compile-time constants.
		/// </summary>
		public const string MODUID = "com.Garterio.Zeri";
		public const string MODNAME = "Zeri";
		public const string VERSION = "1.0.2";

		public const string SURVIVORNAME = "Zeri";
		public const string SURVIVORNAMEKEY = "ZERI";
        public static GameObject characterPrefab;

		/// <summary>
		/// Each channel is an 8-bit value divided by 255, e.g. 208/255 ≈ 0.816 for red; the three
		/// bytes are d0, a1, f8, the same colour the skill descriptions use as the #d0a1f8 text
		/// tag.
		/// </summary>
		public static readonly Color characterColor = new Color(208/255f, 161/255f, 248f/255f);

		/// <summary>
		/// The order matters: RegisterCharacter reads characterPrefab, which only CreatePrefab
		/// assigns, and CreatePrefab needs the asset bundle and Prefabs loaded first.
		/// </summary>
		private void Awake()
        {
			Assets.PopulateAssets();
            Prefabs.CreatePrefabs();
            CreatePrefab();
            RegisterStates();
            RegisterCharacter();
            Hook.Hooks();
        }

        /// <summary>
        /// The offset follows Time.time × -4, so after 2.5 s the texture is shifted to x = -10; the
        /// trail seems to flow along the skates without any per-trail state.
        /// </summary>
        private void Update()
        {
            // The check skips frames where skateMat hasn't been created or has been destroyed.
            if (Prefabs.skateMat) Prefabs.skateMat.SetTextureOffset("_MainTex", new Vector2(Time.time * -4f, 0));
        }
        /// <summary>
        /// Builds the body by cloning Commando, stripping its model, camera pivot and aim origin,
        /// then parenting the bundle model under a new ModelBase and setting up every component
        /// that references it. The trailing AddBody call registers the finished prefab, so any
        /// setup step has to come before it.
        /// </summary>
        internal static void CreatePrefab()
		{
			GameObject commandoBody = Prefabs.Load<GameObject>("RoR2/Base/Commando/CommandoBody.prefab");
			// Passing true registers the clone as a network prefab, which the NetworkIdentity
			// change below relies on.
			MainPlugin.characterPrefab = PrefabAPI.InstantiateClone(commandoBody, "ZeriBody", true);
            MainPlugin.characterPrefab.AddComponent<ZeriBehaviour>();
			MainPlugin.characterPrefab.GetComponent<NetworkIdentity>().localPlayerAuthority = true;
			// Destroy is deferred to the end of the frame, so these children still exist for the
			// rest of this method; the replacements added later are reached through local
			// references, never by name, so the duplicate names don't interfere.
			Destroy(MainPlugin.characterPrefab.transform.Find("ModelBase").gameObject);
			Destroy(MainPlugin.characterPrefab.transform.Find("CameraPivot").gameObject);
			Destroy(MainPlugin.characterPrefab.transform.Find("AimOrigin").gameObject);
            GameObject zeri = Assets.MainAssetBundle.LoadAsset<GameObject>("Zeri");
            ChildLocator childLocator = zeri.GetComponent<ChildLocator>();
            // The "props" child is looked up once here and handed to ZeriModelBehaviour.
            zeri.AddComponent<ZeriModelBehaviour>().props = childLocator.FindChild("props").gameObject;

            //skate sparks
            GameObject skateParticles = PrefabAPI.InstantiateClone(Prefabs.Load<GameObject>("RoR2/Base/Toolbot/ToolbotBody.prefab").GetComponent<ModelLocator>().modelTransform.GetComponent<SkateSparks>().leftParticleSystem.gameObject, "ZeriSprintSparks", false);
            skateParticles.transform.SetParent(childLocator.FindChild("foot.r"));
            // The right foot offset is -0.1 on x and the left copy below uses +0.1 with the
            // opposite x rotation, mirroring the effect across the two feet.
            skateParticles.transform.localPosition = Vector3.right * -0.1f;
            skateParticles.transform.localRotation = Quaternion.Euler(-90f, 90f, 0f);
            skateParticles.GetComponent<ParticleSystemRenderer>().material = Prefabs.Load<Material>("RoR2/Base/Bandit2/matBandit2SlashBlade.mat");

            // The trail is added before the left copy is instantiated, so both feet get a trail
            // with the same settings and the same material.
            TrailRenderer trail = skateParticles.AddComponent<TrailRenderer>();
            trail.time = 0.12f;
            trail.widthMultiplier = 0.4f;
            trail.endWidth = 0f;
            // Instantiate makes a private copy of the game material, so raising _Boost, swapping
            // the ramp and scrolling the offset in Update don't change the original used
            // elsewhere.
            Prefabs.skateMat = UnityEngine.Object.Instantiate<Material>(Prefabs.Load<Material>("RoR2/Base/artifactworld/matArtifactShellTrail.mat"));
            Prefabs.skateMat.SetFloat("_Boost", 6f);
            Prefabs.skateMat.SetTexture("_RemapTex", Prefabs.Load<Texture2D>("RoR2/Base/Common/ColorRamps/texRampArchWisp.png"));
            // Both trails share this one material instance, which is why a single offset update in
            // Update scrolls both.
            trail.material = Prefabs.skateMat;
            GameObject skatingL = UnityEngine.Object.Instantiate(skateParticles);
            skatingL.transform.SetParent(childLocator.FindChild("foot.l"));
            skatingL.transform.localPosition = Vector3.right * 0.1f;
            skatingL.transform.localRotation = Quaternion.Euler(90f, 90f, 0f);
            // The stress values drive the sparks: stress below minStressForEmission (4) gives no
            // particles and is capped at maxStress (16), with the coefficients weighting
            // overspeed, acceleration and sideways travel.
            SkateSparks skateSparks = zeri.AddComponent<SkateSparks>();
            skateSparks.maxStress = 16f;
            skateSparks.minStressForEmission = 4f;
            skateSparks.overspeedStressCoefficient = 40f;
            skateSparks.accelerationStressCoefficient = 8f;
            skateSparks.perpendicularTravelStressCoefficient = 22f;
            skateSparks.maxEmissionRate = 400f;
            skateSparks.landingStress = 4;
            // The right foot's system is stored as rightParticleSystem and the copy on foot.l as
            // leftParticleSystem.
            skateSparks.rightParticleSystem = skateParticles.GetComponent<ParticleSystem>();
            skateSparks.leftParticleSystem = skatingL.GetComponent<ParticleSystem>();

            //add modelbase
            GameObject modelBase = new GameObject("ModelBase");
            modelBase.transform.parent = MainPlugin.characterPrefab.transform;
            modelBase.transform.localPosition = new Vector3(0f, -0.94f, 0f);
            modelBase.transform.localRotation = Quaternion.identity;
            modelBase.transform.localScale = new Vector3(1f, 1f, 1f);

            //add aimorigin
            GameObject aimOrigin = new GameObject("AimOrigin");
            aimOrigin.transform.parent = modelBase.transform;
            // AimOrigin is 1.4 above ModelBase, which puts it 1.4 - 0.94 = 0.46 above the body
            // root; aimOriginTransform below points at it.
            aimOrigin.transform.localPosition = new Vector3(0f, 1.4f, 0f);
            aimOrigin.transform.localRotation = Quaternion.identity;
            aimOrigin.transform.localScale = Vector3.one;

            //move and attach model to root
            Transform modelTransform = zeri.transform;
            modelTransform.parent = modelBase.transform;
            modelTransform.localPosition = Vector3.zero;
            modelTransform.localScale = new Vector3(1f, 1f, 1f);
            modelTransform.localRotation = Quaternion.identity;

            //setting up components
            CharacterDirection characterDirection = characterPrefab.GetComponent<CharacterDirection>();
            characterDirection.moveVector = Vector3.zero;
            // The direction component turns ModelBase rather than the model itself, so the model
            // and AimOrigin rotate together.
            characterDirection.targetTransform = modelBase.transform;
            characterDirection.overrideAnimatorForwardTransform = null;
            characterDirection.rootMotionAccumulator = null;
            characterDirection.modelAnimator = zeri.GetComponentInChildren<Animator>();
            characterDirection.driveFromRootRotation = false;
            // turnSpeed 720 with driveFromRootRotation off means turning is driven only by the
            // move and aim input, not by animation root motion.
            characterDirection.turnSpeed = 720f;

            CharacterBody bodyComponent = characterPrefab.GetComponent<CharacterBody>();
            bodyComponent.name = "ZeriBody";
            bodyComponent.baseNameToken = "ZERI_NAME";
            bodyComponent.subtitleNameToken = "ZERI_SUBTITLE";
            // ImmuneToExecutes is the only flag, so any flags the Commando body carried are
            // replaced.
            bodyComponent.bodyFlags = CharacterBody.BodyFlags.ImmuneToExecutes;
            bodyComponent.rootMotionInMainState = false;
            bodyComponent.mainRootSpeed = 0f;
            // Each level adds the level value to the base, so at level 5 max health is 100 + 35 ×
            // 4 = 240 and base damage is 12 + 2.4 × 4 = 21.6.
            bodyComponent.baseMaxHealth = 100;
            bodyComponent.levelMaxHealth = 35;
            bodyComponent.baseRegen = 1f;
            bodyComponent.levelRegen = 0.33f;
            bodyComponent.baseMaxShield = 0;
            bodyComponent.levelMaxShield = 0;
            // Move speed doesn't grow with level; sprinting multiplies it by 1.45, giving 7 × 1.45
            // = 10.15 before items.
            bodyComponent.baseMoveSpeed = 7;
            bodyComponent.levelMoveSpeed = 0f;
            bodyComponent.baseAcceleration = 110;
            bodyComponent.baseJumpPower = 15;
            bodyComponent.levelJumpPower = 0;
            bodyComponent.baseDamage = 12;
            bodyComponent.levelDamage = 2.4f;
            bodyComponent.baseAttackSpeed = 1f;
            bodyComponent.levelAttackSpeed = 0;
            bodyComponent.baseCrit = 1f;
            bodyComponent.levelCrit = 0;
            bodyComponent.baseArmor = 0f;
            bodyComponent.levelArmor = 0f;
            bodyComponent.baseJumpCount = 1;
            bodyComponent.sprintingSpeedMultiplier = 1.45f;
            bodyComponent.wasLucky = false;
            bodyComponent.hideCrosshair = false;
            bodyComponent.aimOriginTransform = aimOrigin.transform;
            bodyComponent.hullClassification = HullClassification.Human;
            // The portrait sprite's whole texture is used, so the sprite should cover the full
            // texture.
            bodyComponent.portraitIcon = Assets.MainAssetBundle.LoadAsset<Sprite>("portrait").texture;
            bodyComponent.isChampion = false;
            bodyComponent.currentVehicle = null;
            bodyComponent.skinIndex = 0u;
            bodyComponent.bodyColor = MainPlugin.characterColor;

            CharacterMotor characterMotor = MainPlugin.characterPrefab.GetComponent<CharacterMotor>();
            characterMotor.walkSpeedPenaltyCoefficient = 1f;
            characterMotor.characterDirection = characterDirection;
            characterMotor.muteWalkMotion = false;
            characterMotor.mass = 160f;
            characterMotor.airControl = 0.25f;
            characterMotor.disableAirControlUntilCollision = false;
            characterMotor.generateParametersOnAwake = true;

            InputBankTest inputBankTest = characterPrefab.GetComponent<InputBankTest>();
            inputBankTest.moveVector = Vector3.zero;

            CameraTargetParams cameraTargetParams = characterPrefab.GetComponent<CameraTargetParams>();
            // Camera settings are taken from the original Commando prefab; with
            // cameraPivotTransform null, since the cloned pivot was destroyed, the camera has no
            // pivot child to follow.
            cameraTargetParams.cameraParams = commandoBody.GetComponent<CameraTargetParams>().cameraParams;
            cameraTargetParams.cameraPivotTransform = null;
            cameraTargetParams.recoil = Vector2.zero;
            cameraTargetParams.dontRaycastToPivot = false;

            ModelLocator modelLocatorComponent = characterPrefab.GetComponent<ModelLocator>();
            // The locator points at the bundle model and the new ModelBase; both the display model
            // in RegisterCharacter and the hurt boxes below depend on this wiring.
            modelLocatorComponent.modelTransform = modelTransform;
            modelLocatorComponent.modelBaseTransform = modelBase.transform;
            modelLocatorComponent.dontReleaseModelOnDeath = false;
            modelLocatorComponent.autoUpdateModelTransform = true;
            modelLocatorComponent.dontDetatchFromParent = false;
            modelLocatorComponent.noCorpse = false;
            modelLocatorComponent.normalizeToFloor = false;
            modelLocatorComponent.preserveModel = false;

            // A CharacterModel is reused if the bundle model already has one and added only when
            // absent.
            CharacterModel characterModel = zeri.GetComponent<CharacterModel>();
            if (!characterModel)
                characterModel = zeri.AddComponent<CharacterModel>();

            // Passing true includes inactive renderers, so meshes that start hidden still get
            // renderer infos and materials.
            var skinnedMeshRenderers = zeri.GetComponentsInChildren<SkinnedMeshRenderer>(true);
            List<CharacterModel.RendererInfo> rendererInfos = new List<CharacterModel.RendererInfo>();
            for (int i = 0; i < skinnedMeshRenderers.Length; i++)
            {
                rendererInfos.Add(new CharacterModel.RendererInfo
                {
                    renderer = skinnedMeshRenderers[i],
                    defaultMaterial = skinnedMeshRenderers[i].name == "ult_hair" ? Utils.InstantiateMaterial(skinnedMeshRenderers[i].material.mainTexture, MainPlugin.characterColor, 2) : Utils.InstantiateMaterial(skinnedMeshRenderers[i].material.mainTexture),
                    defaultShadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On,
                    ignoreOverlays = false
                });
            }

            CharacterModel.RendererInfo[] baseRendererInfos = rendererInfos.ToArray();
            characterModel.body = bodyComponent;
            characterModel.baseRendererInfos = baseRendererInfos;
            characterModel.autoPopulateLightInfos = true;
            characterModel.invisibilityCount = 0;
            characterModel.temporaryOverlays = new List<TemporaryOverlay>();
            // This indexes the first renderer, so the model must contain at least one
            // SkinnedMeshRenderer or setup throws here.
            characterModel.mainSkinnedMeshRenderer = skinnedMeshRenderers[0];

            GameObject model = modelTransform.gameObject;
            ModelSkinController modelSkinController = model.AddComponent<ModelSkinController>();

            // The skin name token is registered just before the skin that refers to it is built.
            LanguageAPI.Add("ZERIBODY_DEFAULT_SKIN_NAME", "Withered Rose");

            // A single default skin is built from the same renderer list as the base renderer
            // infos, so it matches the model as set up above.
            modelSkinController.skins = new SkinDef[]
            {
                LoadoutAPI.CreateNewSkinDef(Utils.CreateNewSkinDefInfo(skinnedMeshRenderers, model, "ZERIBODY_DEFAULT_SKIN_NAME", "base", baseRendererInfos))
            };

            HealthComponent healthComponent = characterPrefab.GetComponent<HealthComponent>();
            // Starting health equals baseMaxHealth (100), so the prefab begins at full health
            // before any stat recalculation.
            healthComponent.health = bodyComponent.baseMaxHealth;
            healthComponent.shield = 0f;
            healthComponent.barrier = 0f;
            healthComponent.magnetiCharge = 0f;
            healthComponent.body = null;
            healthComponent.dontShowHealthbar = false;
            healthComponent.globalDeathEventChanceCoefficient = 1f;

            SfxLocator sfxLocator = characterPrefab.GetComponent<SfxLocator>();
            sfxLocator.deathSound = "Play_ui_player_death";
            // Empty strings leave the bark, open and alive-loop sounds unset, while death and
            // landing keep the stock player sounds.
            sfxLocator.barkSound = "";
            sfxLocator.openSound = "";
            sfxLocator.landingSound = "Play_char_land";
            sfxLocator.fallDamageSound = "Play_char_land_fall_damage";
            sfxLocator.aliveLoopStart = "";
            sfxLocator.aliveLoopStop = "";
            characterPrefab.GetComponent<Rigidbody>().mass = 100f;

            // Only active colliders are found here, unlike the renderer search above, so colliders
            // that start inactive get no hurt box.
            Collider[] colliders = zeri.GetComponentsInChildren<Collider>();
            HurtBoxGroup hurtBoxGroup = zeri.AddComponent<HurtBoxGroup>();
            List<HurtBox> hurtBoxes = new List<HurtBox>();
            // Every collider on the model becomes a hurt box on the precise entity layer, all
            // linked to the single health component and the same group.
            foreach (Collider collider in colliders)
            {
                HurtBox hurtBox = collider.gameObject.AddComponent<HurtBox>();
                hurtBox.gameObject.layer = LayerIndex.entityPrecise.intVal;
                hurtBox.healthComponent = healthComponent;
                hurtBox.isBullseye = true;
                hurtBox.damageModifier = HurtBox.DamageModifier.Normal;
                hurtBox.hurtBoxGroup = hurtBoxGroup;
                hurtBox.indexInGroup = 0;
                // Each pass overwrites mainHurtBox, so the last collider found becomes the main
                // hurt box; with no colliders it stays unset and hurtBoxes ends up empty.
                hurtBoxGroup.mainHurtBox = hurtBox;
                hurtBoxGroup.bullseyeCount = 1;
                hurtBoxes.Add(hurtBox);
            }
            hurtBoxGroup.hurtBoxes = hurtBoxes.ToArray();

            KinematicCharacterMotor kinematicCharacterMotor = MainPlugin.characterPrefab.GetComponent<KinematicCharacterMotor>();
            // The kinematic motor has to call back into this body's CharacterMotor, which was
            // configured above.
            kinematicCharacterMotor.CharacterController = characterMotor;

            FootstepHandler footstepHandler = zeri.AddComponent<FootstepHandler>();
            footstepHandler.baseFootstepString = "Play_player_footstep";
            footstepHandler.sprintFootstepOverrideString = "";
            footstepHandler.enableFootstepDust = true;
            // WaitForCompletion blocks until the addressable dust prefab is loaded, so it is ready
            // before the prefab is registered.
            footstepHandler.footstepDustPrefab = Addressables.LoadAssetAsync<GameObject>("RoR2/Base/Common/VFX/GenericFootstepDust.prefab").WaitForCompletion();

            // GetComponent returns the first EntityStateMachine on the body; that machine gets
            // CharacterMain as its main state and, below, also runs the death state.
            var entityStateMachine = bodyComponent.GetComponent<EntityStateMachine>();
            entityStateMachine.mainStateType = new SerializableEntityStateType(typeof(CharacterMain));

            CharacterDeathBehavior characterDeathBehavior = characterPrefab.GetComponent<CharacterDeathBehavior>();
            characterDeathBehavior.deathStateMachine = characterPrefab.GetComponent<EntityStateMachine>();
            characterDeathBehavior.deathState = new SerializableEntityStateType(typeof(GenericCharacterDeath));

            // This runs before the network list below is gathered, so any state machine it adds
            // for "Ult" is included; the special skill runs on a machine with that name.
            Utils.NewStateMachine<Idle>(MainPlugin.characterPrefab, "Ult");

            NetworkStateMachine networkStateMachine = bodyComponent.GetComponent<NetworkStateMachine>();
            // The network component is given every state machine now on the body, so all of them
            // sync their states across clients.
            networkStateMachine.stateMachines = bodyComponent.GetComponents<EntityStateMachine>();

            // The body is registered only after all setup above is done.
            ContentAddition.AddBody(characterPrefab);
        }

        /// <summary>
        /// Registers the display text, the survivor entry and an AI master; it reads
        /// characterPrefab, so CreatePrefab must run first.
        /// </summary>
        private void RegisterCharacter()
        {
			string desc = "<style=cSub>\r\n\r\n< ! > " + Environment.NewLine + "<style=cSub>\r\n\r\n< ! > " + Environment.NewLine + "<style=cSub>\r\n\r\n< ! > " + Environment.NewLine + "<style=cSub>\r\n\r\n< ! > ";
			string outro = "..and so she left.";
			string outroFailure = "..and so she vanished.";

			LanguageAPI.Add("ZERI_NAME", "Zeri");
			// Each token added here is referenced by name from the SurvivorDef below, so the
			// strings must match exactly.
			LanguageAPI.Add("ZERI_DESCRIPTION", desc);
			LanguageAPI.Add("ZERI_SUBTITLE", "");
			LanguageAPI.Add("ZERI_OUTRO", outro);
			LanguageAPI.Add("ZERI_FAIL", outroFailure);

			SurvivorDef survivorDef = ScriptableObject.CreateInstance<SurvivorDef>();
			survivorDef.cachedName = "ZERI_NAME";
			survivorDef.unlockableDef = null;
			survivorDef.descriptionToken = "ZERI_DESCRIPTION";
			survivorDef.primaryColor = MainPlugin.characterColor;
			survivorDef.bodyPrefab = MainPlugin.characterPrefab;
			// The display model is built from ModelBase, which holds the bundle model, so the
			// character select screen shows the same model as in play.
			survivorDef.displayPrefab = Utils.NewDisplayModel(MainPlugin.characterPrefab.GetComponent<ModelLocator>().modelBaseTransform.gameObject, "ZeriDisplay");
			survivorDef.outroFlavorToken = "ZERI_OUTRO";
			// desiredSortPosition decides where the survivor appears among the others in character
			// select.
			survivorDef.desiredSortPosition = 0.2f;
			survivorDef.mainEndingEscapeFailureFlavorToken = "ZERI_FAIL";

			ContentAddition.AddSurvivorDef(survivorDef);
            // Skills are set up after the SurvivorDef is registered; they are added to
            // characterPrefab, which the def already references.
            SkillSetup();

			// The AI master is cloned from Commando's monster master and registered for
			// networking, then pointed at this body, so spawned AI copies use the new character.
			GameObject masterObject = PrefabAPI.InstantiateClone(Prefabs.Load<GameObject>("RoR2/Base/Commando/CommandoMonsterMaster.prefab"), "ZeriMaster", true);
			ContentAddition.AddMaster(masterObject);

			CharacterMaster masterComponent = masterObject.GetComponent<CharacterMaster>();
			masterComponent.bodyPrefab = MainPlugin.characterPrefab;
		}

        /// <summary>
        /// Each entity state must be registered before a skill or state machine can name it, since
        /// the game resolves states by type.
        /// </summary>
        private void RegisterStates()
        {
            ContentAddition.AddEntityState<BaseZeriState>(out _);
            ContentAddition.AddEntityState<CharacterMain>(out _);

            ContentAddition.AddEntityState<Primary>(out _);
            ContentAddition.AddEntityState<Zap>(out _);
            ContentAddition.AddEntityState<Secondary>(out _);
			ContentAddition.AddEntityState<Utility>(out _);
            ContentAddition.AddEntityState<UtilityEnd>(out _);
			ContentAddition.AddEntityState<Special>(out _);
		}

        /// <summary>
        /// Every GenericSkill inherited from the Commando clone is removed before new ones are
        /// made; DestroyImmediate is needed because a deferred Destroy would leave the old
        /// components in place while the setup methods add new slots.
        /// </summary>
        private void SkillSetup()
		{
            foreach (GenericSkill skill in MainPlugin.characterPrefab.GetComponentsInChildren<GenericSkill>())
			{
                UnityEngine.Object.DestroyImmediate(skill);
			}
			// The passive goes first, then the four slots in order, each assigning its own
			// SkillLocator field.
			PassiveSetup();
			PrimarySetup();
			SecondarySetup();
			UtilitySetup();
			SpecialSetup();
		}

		/// <summary>
		/// The passive needs no SkillDef: only the locator's passive fields are set, for display in
		/// the loadout and tooltips.
		/// </summary>
		private void PassiveSetup()
		{
				SkillLocator skillLocator = MainPlugin.characterPrefab.GetComponent<SkillLocator>();
				LanguageAPI.Add("ZERI_PASSIVE_NAME", "Living Battery");
				LanguageAPI.Add("ZERI_PASSIVE_DESCRIPTION", "Zeri builds up <color=#d0a1f8>charge</color> while moving, and <color=#d0a1f8>10 charge</color> every time she casts <style=cIsDamage>Burst Fire</style>. At full charge, Zeri's next attack is empowered to Zap. Zap deals <style=cIsDamage>340% damage</style> to a targetted enemy, instantly killing them if their health is below <style=cIsDamage>15%</style>. Additionally, Zap <style=cIsHealing>steals</style> barrier as well as shield granting barrier instead.");

				skillLocator.passiveSkill.enabled = true;
				skillLocator.passiveSkill.skillNameToken = "ZERI_PASSIVE_NAME";
				skillLocator.passiveSkill.skillDescriptionToken = "ZERI_PASSIVE_DESCRIPTION";
				skillLocator.passiveSkill.icon = Assets.MainAssetBundle.LoadAsset<Sprite>("zerip");
		}

		/// <summary>
		/// Sets up Burst Fire in the primary slot and builds the Zap def that replaces it when
		/// empowered.
		/// </summary>
		private void PrimarySetup()
		{
				SkillLocator skillLocator = characterPrefab.GetComponent<SkillLocator>();
				LanguageAPI.Add("ZERI_M1", "Burst Fire");
				LanguageAPI.Add("ZERI_M1_DESCRIPTION", "Zeri fires a burst of 7 rounds in the target direction that deal <style=cIsDamage>280% damage</style>.");

				RoR2.Skills.SkillDef skillDef = ScriptableObject.CreateInstance<RoR2.Skills.SkillDef>();
				skillDef.activationState = new SerializableEntityStateType(typeof(Primary));
				skillDef.activationStateMachineName = "Weapon";
				// All stock values and the recharge interval are zero, so activation neither waits
				// for nor spends stock and adds no cooldown; Any priority lets any other state
				// interrupt it.
				skillDef.baseMaxStock = 0;
				skillDef.baseRechargeInterval = 0f;
				skillDef.beginSkillCooldownOnSkillEnd = true;
				skillDef.canceledFromSprinting = false;
				skillDef.fullRestockOnAssign = true;
				skillDef.interruptPriority = EntityStates.InterruptPriority.Any;
				skillDef.isCombatSkill = true;
				skillDef.mustKeyPress = false;
				skillDef.cancelSprintingOnActivation = false;
				skillDef.rechargeStock = 0;
				skillDef.requiredStock = 0;
				skillDef.stockToConsume = 0;
				skillDef.icon = Prefabs.burst;
				skillDef.skillDescriptionToken = "ZERI_M1_DESCRIPTION";
				skillDef.skillName = "ZERI_M1";
				skillDef.skillNameToken = "ZERI_M1";

				R2API.ContentAddition.AddSkillDef(skillDef);
				// The Burst Fire def is registered and attached through a new GenericSkill that
				// becomes the primary slot.
				skillLocator.primary = Utils.NewGenericSkill(characterPrefab, skillDef);

				LanguageAPI.Add("ZERI_M1_ZAP", "Zap");
				LanguageAPI.Add("ZERI_M1_ZAP_DESCRIPTION", "Zap deals <style=cIsDamage>340% damage</style> to a targetted enemy, instantly killing them if their health is below <style=cIsDamage>15%</style>. Additionally, Zap <style=cIsHealing>steals</style> barrier as well as shield granting barrier instead.");

				// The same variable is reused; Zap is a ZapSkillDef with the same zero-stock
				// settings, the same skillName as Burst Fire and its own name token and icon.
				skillDef = ScriptableObject.CreateInstance<ZapSkillDef>();
				skillDef.activationState = new SerializableEntityStateType(typeof(Zap));
				skillDef.activationStateMachineName = "Weapon";
				skillDef.baseMaxStock = 0;
				skillDef.baseRechargeInterval = 0f;
				skillDef.beginSkillCooldownOnSkillEnd = true;
				skillDef.canceledFromSprinting = false;
				skillDef.fullRestockOnAssign = true;
				skillDef.interruptPriority = EntityStates.InterruptPriority.Any;
				skillDef.isCombatSkill = true;
				skillDef.mustKeyPress = false;
				skillDef.cancelSprintingOnActivation = false;
				skillDef.rechargeStock = 0;
				skillDef.requiredStock = 0;
				skillDef.stockToConsume = 0;
				skillDef.icon = Prefabs.snap2;
				skillDef.skillDescriptionToken = "ZERI_M1_ZAP_DESCRIPTION";
				skillDef.skillName = "ZERI_M1";
				skillDef.skillNameToken = "ZERI_M1_ZAP";

            // Unlike the other defs, Zap gets no GenericSkill of its own; it is kept only on the
            // static ZeriBehaviour.zap.
            ZeriBehaviour.zap = skillDef;
        }

		/// <summary>
		/// Sets up Ultrashock Laser: one charge with a 5 s recharge that starts when the skill
		/// ends, so holding the laser delays its own cooldown.
		/// </summary>
		private void SecondarySetup()
		{
				SkillLocator skillLocator = characterPrefab.GetComponent<SkillLocator>();
				LanguageAPI.Add("ZERI_M2", "Ultrashock Laser");
				LanguageAPI.Add("ZERI_M2_DESCRIPTION", "Zeri fires an electric pulse in the target direction that deals <style=cIsDamage>500% damage</style> to the first enemy hit and <style=cIsDamage>slows</style>. If it hits terrain or is cast near terrain or enemies, it transforms into a large beam and deals <style=cIsDamage>critical</style> damage.");

				RoR2.Skills.SkillDef skillDef = ScriptableObject.CreateInstance<RoR2.Skills.SkillDef>();
				skillDef.activationState = new SerializableEntityStateType(typeof(Secondary));
				skillDef.activationStateMachineName = "Weapon";
				skillDef.baseMaxStock = 1;
				skillDef.baseRechargeInterval = 5f;
				skillDef.beginSkillCooldownOnSkillEnd = true;
				skillDef.canceledFromSprinting = false;
				skillDef.fullRestockOnAssign = false;
				skillDef.interruptPriority = EntityStates.InterruptPriority.Skill;
				skillDef.isCombatSkill = true;
				// mustKeyPress means a held button won't recast it once the charge returns; a new
				// press is needed.
				skillDef.mustKeyPress = true;
				skillDef.cancelSprintingOnActivation = false;
				skillDef.rechargeStock = 1;
				skillDef.requiredStock = 1;
				skillDef.stockToConsume = 1;
				skillDef.icon = Assets.MainAssetBundle.LoadAsset<Sprite>("zeriw");
				skillDef.skillDescriptionToken = "ZERI_M2_DESCRIPTION";
				skillDef.skillName = "ZERI_M2";
				skillDef.skillNameToken = "ZERI_M2";

				R2API.ContentAddition.AddSkillDef(skillDef);
				skillLocator.secondary = Utils.NewGenericSkill(characterPrefab, skillDef);
		}

		/// <summary>
		/// Sets up Spark Surge with a 6 s recharge; the cooldown begins only when the dash state
		/// ends.
		/// </summary>
		private void UtilitySetup()
		{
				SkillLocator skillLocator = characterPrefab.GetComponent<SkillLocator>();
				LanguageAPI.Add("ZERI_UTIL", "Spark Surge");
				LanguageAPI.Add("ZERI_UTIL_DESCRIPTION", "Zeri dashes in the target direction, going up any walls that don't have sharp angles. Press again to cancel. Zeri gains Spark Surge buff for <style=cIsUtility>5s</style>, refreshing during the dash, it makes <style=cIsDamage>Burst Fire</style> fire <style=cIsDamage>piercing</style> rounds, and <style=cIsDamage>Ultrashock Laser</style> will always fire beams instead.");

				RoR2.Skills.SkillDef skillDef = ScriptableObject.CreateInstance<RoR2.Skills.SkillDef>();
				skillDef.activationState = new SerializableEntityStateType(typeof(Utility));
				// It runs on the "Slide" state machine rather than "Weapon", so dashing doesn't
				// take the machine used by the primary and secondary.
				skillDef.activationStateMachineName = "Slide";
				skillDef.baseMaxStock = 1;
				skillDef.baseRechargeInterval = 6f;
				skillDef.beginSkillCooldownOnSkillEnd = true;
				skillDef.canceledFromSprinting = false;
				skillDef.fullRestockOnAssign = false;
				skillDef.interruptPriority = EntityStates.InterruptPriority.Any;
				// isCombatSkill false means using the dash doesn't count as a combat action.
				skillDef.isCombatSkill = false;
				skillDef.mustKeyPress = true;
				skillDef.cancelSprintingOnActivation = false;
				skillDef.rechargeStock = 1;
				skillDef.requiredStock = 1;
				skillDef.stockToConsume = 1;
				skillDef.icon = Prefabs.dashSprite;
				skillDef.skillDescriptionToken = "ZERI_UTIL_DESCRIPTION";
				skillDef.skillName = "ZERI_UTIL";
				skillDef.skillNameToken = "ZERI_UTIL";
				
				R2API.ContentAddition.AddSkillDef(skillDef);
				skillLocator.utility = Utils.NewGenericSkill(characterPrefab, skillDef);
		}

		/// <summary>
		/// Sets up Lightning Crash with one charge and a 12 s recharge that starts when the skill
		/// ends.
		/// </summary>
		private void SpecialSetup()
		{
				SkillLocator skillLocator = characterPrefab.GetComponent<SkillLocator>();
				LanguageAPI.Add("ZERI_OVERCHARGED_KEYWORD", "<style=cKeywordName>[OVERCHARGED]</style><style=cSub><style=cIsDamage>+30% attack speed</style>, <style=cIsDamage>+15% movement speed</style>.");
				LanguageAPI.Add("ZERI_HYPERCHARGED_KEYWORD", "<style=cKeywordName>[HYPERCHARGED]</style><style=cSub><style=cIsDamage>+5% movement speed</style>. Stacks up to a minimum of 4 and a maximum of the player's <style=cIsDamage>level</style>.");
				LanguageAPI.Add("ZERI_SPEC", "Lightning Crash");
				LanguageAPI.Add("ZERI_SPEC_DESCRIPTION", "Zeri discharges an electric nova that deals <style=cIsDamage>700% damage</style> to nearby enemies, also receiving <style=cIsDamage>OVERCHARGED</style> for <style=cIsUtility>8s</style>. During <style=cIsDamage>OVERCHARGED</style>, <style=cIsDamage>Burst Fire</style> and <style=cIsDamage>Zap</style> are empowered to chain their hits to up to 4 subsequential targets dealing <style=cIsDamage>25%</style> of their damage to each target. <style=cIsDamage>Burst Fire</style> also gets <style=cIsDamage>+20%</style> fire rate and instead fire 3 rounds. Chain hits grant <style=cIsDamage>HYPERCHARGED</style> stacks.");

				RoR2.Skills.SkillDef skillDef = ScriptableObject.CreateInstance<RoR2.Skills.SkillDef>();
				skillDef.activationState = new SerializableEntityStateType(typeof(Special));
				// It runs on the "Ult" state machine created in CreatePrefab, separate from
				// "Weapon" and "Slide", so it doesn't interrupt the other skills' states.
				skillDef.activationStateMachineName = "Ult";
				skillDef.baseMaxStock = 1;
				skillDef.baseRechargeInterval = 12f;
				skillDef.beginSkillCooldownOnSkillEnd = true;
				skillDef.canceledFromSprinting = false;
				skillDef.fullRestockOnAssign = false;
				skillDef.interruptPriority = EntityStates.InterruptPriority.Skill;
				skillDef.isCombatSkill = true;
				skillDef.mustKeyPress = true;
				skillDef.cancelSprintingOnActivation = false;
				skillDef.rechargeStock = 1;
				skillDef.requiredStock = 1;
				skillDef.stockToConsume = 1;
				skillDef.icon = Prefabs.ultSprite;
				skillDef.skillDescriptionToken = "ZERI_SPEC_DESCRIPTION";
				skillDef.skillName = "ZERI_SPEC";
				skillDef.skillNameToken = "ZERI_SPEC";
				// Keyword tokens add the OVERCHARGED and HYPERCHARGED entries registered at the
				// top of this method to the skill tooltip.
				skillDef.keywordTokens = new[] { "ZERI_OVERCHARGED_KEYWORD", "ZERI_HYPERCHARGED_KEYWORD" };

				R2API.ContentAddition.AddSkillDef(skillDef);
				skillLocator.special = Utils.NewGenericSkill(characterPrefab, skillDef);
		}
    }
}
