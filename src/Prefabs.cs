/*
 * Builds the assets the skill states share: ability sprites, the haste, dash and ult buffs, and
 * the effect, tracer and projectile prefabs. The prefabs are cloned from game assets fetched
 * through Addressables, or loaded with Assets.Load, and then recolored or rewired. Effects and the
 * projectile are registered through ContentAddition so EffectManager and ProjectileManager can
 * spawn them. Every field stays null until CreatePrefabs has run. Its order matters: zapImpact
 * comes before chainImpact and the projectile, tracer before tracerEmp, and projectileGhost before
 * projectile, because each later object copies or points to the earlier one.
 */
using R2API;
using RoR2;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.UI;
using static R2API.RecalculateStatsAPI;
using RoR2.Orbs;
using RoR2.UI;
using RoR2.Projectile;
using EntityStates;
namespace Zeri
{
    internal class Prefabs
    {
        /// <summary>
        /// Read by the states: Primary uses tracer, tracerEmp and the shot hit effects; Secondary
        /// uses beamTracer, projectile and zapImpact; Special uses ultExplosion and zapImpact.
        /// </summary>
        internal static GameObject projectile, projectileGhost, tracer, tracerEmp, zapImpact, shotHitEffect, shotHitEffectEmp, chainImpact, zapOrbEffect, zapCastEffect, ultExplosion;
        internal static GameObject beamTracer {get;set;}
        /// <summary>
        /// BaseZeriState tests dash and ult on entry, and Special applies ult as an 8 s timed buff.
        /// </summary>
        internal static BuffDef haste, dash, ult;
        internal static Sprite snap, snap2, burst, burst2, burstR, burstR2, dashSprite, ultSprite;
        internal static Material skateMat;
        
        /// <summary>
        /// WaitForCompletion blocks until the Addressables load finishes, so every Load call here
        /// is synchronous and returns the finished asset.
        /// </summary>
        internal static T Load< T >(string path) {
            return(Addressables.LoadAssetAsync< T >(path).WaitForCompletion());
        }
        internal static void CreatePrefabs() {
            // Registers the ZapOrb type with R2API's orb support so the orb that Zap hands to
            // OrbManager is known to the game.
            OrbAPI.AddOrb(typeof(ZapOrb));
//--------------------------------------------------------EFFECTS--------------------------------------------------------
            snap = Assets.Load<Sprite>("zeriqpassive");
            snap2 = Assets.Load<Sprite>("zeriqpassivecharged");
            burst = Assets.Load<Sprite>("zeriq");
            burst2 = Assets.Load<Sprite>("zeriqe");
            burstR = Assets.Load<Sprite>("zeriqr");
            burstR2 = Assets.Load<Sprite>("zeriqre");
            dashSprite = Assets.Load<Sprite>("zerie");
            ultSprite = Assets.Load<Sprite>("zerir");
            haste = Utils.NewBuffDef("HYPERCHARGED", true, false, Assets.Load<Sprite>("zeriphaste"), Color.white);
            dash = Utils.NewBuffDef("Lightning Rounds", false, false, dashSprite, Color.white);
            ult = Utils.NewBuffDef("OVERCHARGED", false, false, ultSprite, Color.white);
            // The false argument leaves this clone unregistered as a network prefab; only the
            // projectile at 221 passes true.
            ultExplosion = PrefabAPI.InstantiateClone(Load<GameObject>("RoR2/Base/Loader/LoaderGroundSlam.prefab"), "ZeriUltExplosion", false);
            Light lightComponent = ultExplosion.GetComponentInChildren<Light>();
            // The light is recolored to magenta (red 1, blue 1) and its reach raised to 25.
            lightComponent.color = new Color(1, 0, 1);
            lightComponent.range = 25;
            var ring1 = Assets.Load<Material>("lightningMatBG 3");var ring2 = Assets.Load<Material>("lightningMatBG 4");var ring3 = Assets.Load<Material>("lightningMatBG 5");var mat = Assets.Load<Material>("Point12cg 3");
            // Four material slots, with ring2 used twice, are given to both the expanding sphere
            // and the ring renderers below.
            Material[] rings = {ring1,ring2,ring3,ring2};
            // Renderers are matched by exact child name, so a child with any other name keeps the
            // material it came with.
            foreach (ParticleSystemRenderer item in ultExplosion.GetComponentsInChildren<ParticleSystemRenderer>()) {
                string name = item.name;
                if (name == "Sphere, Expanding") item.materials = rings;
                if (name == "Debris" || name == "Sparks, Single") item.material = mat;
                if (name == "Ring") item.materials = rings;
                if (name == "Omni, Directional") {
                    item.material = Load<Material>("RoR2/DLC1/ChainLightningVoid/matLightningVoid.mat");
                    item.lengthScale = 22;
                    item.transform.localPosition = Vector3.up*0.3f;
                }
                if (name == "Flash Center") item.material = Load<Material>("RoR2/Base/Gravekeeper/matOmniRing1ArchWisp.mat");
            }
            // Registering it puts it in the effect catalog, which Special's
            // EffectManager.SpawnEffect call needs.
            ContentAddition.AddEffect(ultExplosion);

            zapCastEffect = PrefabAPI.InstantiateClone(Assets.Load<GameObject>("beamCharge"), "ZeriCastEffect", false);
            zapCastEffect.RegisterEffect(0.5f, "");
            zapImpact = PrefabAPI.InstantiateClone(Assets.Load<GameObject>("beamHit"), "ZeriZapImpactEffect", false);
            zapImpact.RegisterEffect(0.5f, "");
            // Cloned from zapImpact after that one is set up, so it starts as a copy and differs
            // only in the arguments given to RegisterEffect.
            chainImpact = PrefabAPI.InstantiateClone(zapImpact, "ZeriChainImpactEffect", false);
            chainImpact.RegisterEffect(1, "Play_Zeri_R_Chain_Hit");
            zapOrbEffect = PrefabAPI.InstantiateClone(Load<GameObject>("RoR2/Base/ChainLightning/ChainLightningOrbEffect.prefab"), "ZeriZapOrbEffect", false);
            // The orb effect ends by spawning chainImpact, and its onArrival event gets a new
            // empty PersistentCallGroup, which drops the inspector listeners copied from the chain
            // lightning prefab.
            zapOrbEffect.AddComponent<OrbEffectParent>();
            zapOrbEffect.GetComponent<OrbEffect>().endEffect = chainImpact;
            zapOrbEffect.GetComponent<OrbEffect>().onArrival.m_PersistentCalls = new UnityEngine.Events.PersistentCallGroup();
            LineRenderer lr = zapOrbEffect.GetComponentInChildren<LineRenderer>();
            // Three layered lightning materials stretched once along the full line instead of
            // tiled.
            lr.materials = new Material[] {Assets.Load<Material>("lightningMatBG 1"),Assets.Load<Material>("lightningMatBG"),Assets.Load<Material>("lightningMatBG 2")};
            lr.textureMode = LineTextureMode.Stretch;
            ContentAddition.AddEffect(zapOrbEffect);

            // The same texture is set as _MainTex on every beam material below.
            var thorns = Assets.Load<Texture2D>("thorns");
            var tripleBeamMat = Load<Material>("RoR2/DLC1/VoidRaidCrab/matVoidRaidCrabTripleBeam1.mat");
            var tripleBeamMat2 = Load<Material>("RoR2/DLC1/VoidRaidCrab/matVoidRaidCrabTripleBeam2.mat");
            beamTracer = PrefabAPI.InstantiateClone(Load<GameObject>("RoR2/DLC1/VoidRaidCrab/TracerVoidRaidCrabTripleBeam.prefab"), "ZeriBeamTracer", false);
            // Child 0 sits 18 units forward, the same 18 as maxTrack in Secondary, and the Tracer
            // now starts from child 1.
            beamTracer.transform.GetChild(0).transform.localPosition = Vector3.forward*18;
            beamTracer.GetComponent<Tracer>().startTransform = beamTracer.transform.GetChild(1);
            beamTracer.GetComponentInChildren<LineRenderer>().enabled = false;
            GameObject.Destroy(beamTracer.GetComponentInChildren<ThreeEyedGames.Decal>().gameObject);
            // The whole beam effect is destroyed 0.3 s after spawning.
            beamTracer.GetComponent<DestroyOnTimer>().duration = 0.3f;

            // The indices into lasers and lines below depend on the child order of the game's
            // triple beam prefab.
            var lasers = beamTracer.GetComponentsInChildren<ParticleSystemRenderer>();
            // new Material makes a copy, so changes here do not reach the game's own triple beam
            // material.
            var laserMaterial = new Material(tripleBeamMat);
            laserMaterial.SetTexture("_MainTex", thorns);
            laserMaterial.SetColor("_TintColor", new Color(0.682352948f, 0, 0.498039246f, 0.603921592f));
            laserMaterial.SetTexture("_RemapTex", Load<Texture2D>("RoR2/DLC1/Common/ColorRamps/texRampPortalVoid.png"));
            laserMaterial.SetTextureScale("_MainTex", new Vector2(0.5f,5));
            laserMaterial.SetFloat("_Boost", 15);
            var laserMaterial2 = new Material(laserMaterial);
            laserMaterial2.SetColor("_TintColor", new Color(1,1,1,0.741176486f));
            // Negative scale (-0.5, -5) mirrors the texture of the first layer, so the brighter
            // white layer runs against it.
            laserMaterial2.SetTextureScale("_MainTex", new Vector2(-0.5f,-5));
            laserMaterial2.SetFloat("_Boost", 20);
            // Three material slots on the first renderer: two of the tinted layer and one of the
            // white layer.
            lasers[0].materials = new Material[]{laserMaterial, laserMaterial, laserMaterial2};

            var flower = new Material(Assets.Load<Material>("petal"));
            flower.color = new Color(0.498039246f, 0, 1);
            lasers[1].material = flower;
            var sheet = lasers[1].GetComponent<ParticleSystem>().textureSheetAnimation;
            // A 2x2 sheet read as single rows: each particle gets a random row, a start frame
            // between 0 and 2, and a constant frameOverTime of 1.
            sheet.enabled = true;
            sheet.numTilesX = 2;
            sheet.numTilesY = 2;
            sheet.animation = ParticleSystemAnimationType.SingleRow;
            sheet.rowMode = ParticleSystemAnimationRowMode.Random;
            sheet.frameOverTime = new ParticleSystem.MinMaxCurve(1);
            sheet.startFrame = new ParticleSystem.MinMaxCurve {mode=ParticleSystemCurveMode.TwoConstants, constantMin=0, constantMax=2};
            // Copy of the petal renderer made after its sheet settings, placed under the same
            // parent and then overridden: twice as wide on x, a different material, shorter life
            // and smaller size.
            var ooze = GameObject.Instantiate(lasers[1].gameObject, lasers[1].transform.parent);
            ooze.transform.localScale = new Vector3(2,1,1);
            ooze.GetComponent<Renderer>().material = Assets.Load<Material>("HPL2cg");
            var newMain = ooze.GetComponent<ParticleSystem>().main;
            newMain.startLifetime = new ParticleSystem.MinMaxCurve ( 0.05f, 0.1f);
            newMain.startSizeMultiplier = 0.25f;
            var newAnim = ooze.GetComponent<ParticleSystem>().textureSheetAnimation;
            newAnim.numTilesX = newAnim.numTilesY = 3;
            newAnim.animation = ParticleSystemAnimationType.WholeSheet;
            newAnim.timeMode = ParticleSystemAnimationTimeMode.Lifetime;
            // On a 3x3 whole-sheet animation, a curve rising linearly from 0 to 0.2 over the
            // lifetime covers only the first fifth of the 9 frames, about 1.8, so frames 0 and 1
            // play.
            newAnim.frameOverTime = new ParticleSystem.MinMaxCurve(1f, AnimationCurve.Linear(0,0,1,.2f));
            // A second copy of ooze is placed beside it with another material.
            GameObject.Instantiate(ooze, ooze.transform.parent).GetComponent<Renderer>().material = Assets.Load<Material>("Point12cg 2");

            var lines = beamTracer.GetComponentsInChildren<LineRenderer>();
            lines[2].enabled = false;
            // The middle line is widened five times and drawn above others with a sorting order of
            // 1.
            lines[1].widthMultiplier = 5;
            lines[1].textureMode = LineTextureMode.Stretch;
            lines[1].sortingOrder = 1;
            var lineMaterial = new Material(tripleBeamMat);
            lineMaterial.SetTexture("_MainTex", thorns);
            lineMaterial.SetTextureScale("_MainTex", Vector2.one);
            lineMaterial.SetFloat("_AlphaBoost", 1.8f);
            lineMaterial.SetColor("_TintColor", Color.white);
            var lineMaterial2 = new Material(lineMaterial);
            // Mirrored copy of lineMaterial with a dark purple tint, layered between the white
            // layer and the orange one from the second triple beam material.
            lineMaterial2.SetTextureScale("_MainTex", -Vector2.one);
            lineMaterial2.SetColor("_TintColor", new Color(0.2f,0,0.5647058f));
            var lineMaterial3 = new Material(tripleBeamMat2);
            lineMaterial3.SetTexture("_MainTex", thorns);
            lineMaterial3.SetColor("_TintColor", new Color(1,0.305882365f,0));
            lineMaterial3.SetTextureScale("_MainTex", new Vector2(-1,1));
            lines[1].materials = new Material[]{lineMaterial, lineMaterial2, lineMaterial3};
            beamTracer.RegisterEffect(-1, "Play_Zeri_W_Beam");
         
            shotHitEffect = PrefabAPI.InstantiateClone(Assets.Load<GameObject>("hitEffect"), "ZeriShotHitEffect", false);
            shotHitEffect.RegisterEffect(0.5f, "Play_Zeri_Q_Hit");
            shotHitEffectEmp = PrefabAPI.InstantiateClone(Assets.Load<GameObject>("hitEffectEmp"), "ZeriShotHitEffectEmp", false);
            shotHitEffectEmp.RegisterEffect(0.5f, "Play_Zeri_Q_Hit");

            // Object.Instantiate copies the game's minigun tracer material, so the boost and ramp
            // changes stay on this copy.
            var tracerLaser = UnityEngine.Object.Instantiate(Load<Material>("RoR2/Base/ClayBruiser/matClayMinigunTracer.mat"));
            tracerLaser.SetFloat("_Boost", 5);
            tracerLaser.SetTexture("_RemapTex", Load<Texture2D>("RoR2/Base/Common/ColorRamps/texRampLaserTurbine.png"));
            tracer = PrefabAPI.InstantiateClone(Load<GameObject>("RoR2/Base/ClayBruiser/TracerClayBruiserMinigun.prefab"), "ZeriTracer", false);
            var laserLines = tracer.GetComponentsInChildren<LineRenderer>();
            laserLines[0].material = tracerLaser;
            laserLines[1].material = Load<Material>("RoR2/Base/Nullifier/matNullifierStarTrail.mat");
            laserLines[1].widthMultiplier = 1;
            laserLines[1].endWidth = 0;
            var laserPointsFrom = tracer.GetComponentsInChildren<BeamPointsFromTransforms>();
            // The second BeamPointsFromTransforms gets the first one's two points in reverse
            // order, so its line runs in the opposite direction.
            laserPointsFrom[1].pointTransforms = new Transform[]{laserPointsFrom[0].pointTransforms[1], laserPointsFrom[0].pointTransforms[0]}; 
            ContentAddition.AddEffect(tracer);
            // The empowered variant copies this material and swaps only the color ramp; tracerEmp
            // is cloned from the finished tracer, so it keeps the reversed points and the trail
            // settings.
            var tracerLaserEmp = UnityEngine.Object.Instantiate(tracerLaser);
            tracerLaserEmp.SetTexture("_RemapTex", Load<Texture2D>("RoR2/Base/Common/ColorRamps/texRampGateway.png"));
            tracerEmp = PrefabAPI.InstantiateClone(tracer, "ZeriTracerEmp", false);
            var empLasers = tracerEmp.GetComponentsInChildren<LineRenderer>();
            empLasers[0].material = tracerLaserEmp;
            empLasers[0].widthMultiplier = 1;
            empLasers[1].widthMultiplier = 1;
            ContentAddition.AddEffect(tracerEmp);

            // The ghost is the visible projectile model. Utils adds spin about the Z axis and a
            // scale component to its first child.
            projectileGhost = PrefabAPI.InstantiateClone(Assets.Load<GameObject>("beamProjectile"), "ZeriProjectileGhost", false);
            projectileGhost.AddComponent<ProjectileGhostController>();
            var ghostModel = projectileGhost.transform.GetChild(0).gameObject;
            Utils.AddRotationComponent(ghostModel, 1440, Rewired.ComponentControls.Effects.RotateAroundAxis.RotationAxis.Z_AXIS);
            Utils.AddScaleComponent(ghostModel, 0.05f);

            // Cloned from the game's windblade projectile with network registration on, since
            // ProjectileManager spawns it. It shows projectileGhost and plays zapImpact on its
            // single-target impact.
            projectile = PrefabAPI.InstantiateClone(Load<GameObject>("RoR2/Base/Vulture/WindbladeProjectile.prefab"), "ZeriProjectile", true);
            projectile.AddComponent<ZeriProjectileBehaviour>();
            projectile.GetComponent<ProjectileController>().ghostPrefab = projectileGhost;
            projectile.GetComponent<ProjectileSingleTargetImpact>().impactEffect = zapImpact;
            ContentAddition.AddProjectile(projectile);
        }
    }
}
