/*
 * Extends HuntressTracker to keep a charge meter that fills while the body moves or dashes. When
 * the meter fills, the primary skill is overridden with the zap skill. Most per-frame work runs in
 * a HUD.Update hook subscribed in OnEnable and removed in OnDisable. The hook updates the skate
 * particles, the animator ult flag and the primary icon. It also clamps the charge and, for the
 * local authoritative body, clones the vanilla health bar into a charge bar.
 */
using RoR2;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using RoR2.UI;
using TMPro;
using RoR2.Skills;
using RoR2.Orbs;

namespace Zeri
{
    internal class ZeriBehaviour : HuntressTracker
    {
        Animator animator;
        CharacterBody body;
        SkillLocator skillLocator;
        SkillDef primary;
        public static SkillDef zap;

        GameObject chargeBar;
        TextMeshProUGUI currentCharge;
        TextMeshProUGUI fullCharge;
        Image barImage;


        bool barSetupDone;
        [SerializeField]
        private float chargeValue = 0f;
        private float maxChargeValue = 1f;
        /// <summary>
        /// Read by other code to tell whether the meter is full; chargeValue can briefly exceed the
        /// max.
        /// </summary>
        internal bool maxCharge => chargeValue >= maxChargeValue;

        public bool canExecute = true;
        public bool dashing;

        public float currentChargeValue => chargeValue;

        public float passiveChargeTime = 12f;
        /// <summary>
        /// Holds the last frame that charge was added, so a frame adds charge only once.
        /// </summary>
        private int chargeFrame = -1;

        public void AddCharge(float value)
        {
            // Returning when full makes the override and gain sound fire once per fill.
            if (chargeValue >= maxChargeValue) return;

            // At 0.95 adding 0.1, the value is set to 1 and then the add still runs, giving 1.05
            // until HUD_Update clamps it.
            if (value + chargeValue >= maxChargeValue)
            {
                chargeValue = maxChargeValue;

                if (zap && body)
                {
                    // The override uses this component as its source at Contextual priority.
                    body.skillLocator.primary.SetSkillOverride(this, zap, GenericSkill.SkillOverridePriority.Contextual);
                    AkSoundEngine.PostEvent(Sounds.Play_Zeri_Zap_Gain, gameObject);
                }
            }

            chargeValue += value;
        }

        public void RemoveCharge(float value)
        {
            chargeValue -= value;
        }

        private ChildLocator childLocator;
        private SkateSparks skate;

        private void OnEnable()
        {
            base.OnEnable();

            // Sets the inherited tracker's reach to 70 units.
            maxTrackingDistance = 70f;

            body = GetComponent<CharacterBody>();
            skillLocator = body.skillLocator;

            // Every enabled instance subscribes its own handler to HUD.Update.
            On.RoR2.UI.HUD.Update += HUD_Update;
        }

        private void HUD_Update(On.RoR2.UI.HUD.orig_Update orig, HUD self)
        {
            orig(self);
            if (body && !PauseManager.isPaused)
            {
                // The model's ChildLocator and SkateSparks are looked up until SkateSparks is
                // found.
                if (!skate && body.modelLocator && body.modelLocator.modelTransform)
                {
                    childLocator = body.modelLocator.modelTransform.GetComponent<ChildLocator>();
                    skate = body.modelLocator.modelTransform.GetComponent<SkateSparks>();
                }

                if (skate && animator)
                {
                    // The ultSpeed float is driven by the ult buff further down, so ult also
                    // counts as skating.
                    var skating = body.isSprinting || dashing || animator.GetFloat("ultSpeed") == 1;

                    skate.leftParticleSystem.gameObject.SetActive(skating);
                    skate.rightParticleSystem.gameObject.SetActive(skating);

                    skate.enabled = skating;
                }

                // The animator is fetched on the first update where it is missing, and ultSpeed is
                // set from the next update on.
                if (!animator && body.modelLocator && body.modelLocator.modelTransform)
                {
                    animator = body.modelLocator.modelTransform.GetComponent<Animator>();
                }
                else if (animator)
                {
                    animator.SetFloat("ultSpeed", body.HasBuff(Prefabs.ult) ? 1 : 0);
                }

                if (!skillLocator)
                {
                    skillLocator = body.skillLocator;
                }
                else
                {
                    if (!primary)
                        primary = skillLocator.primary.defaultSkillDef;
                }

                if (primary)
                {
                    bool ult = body.HasBuff(Prefabs.ult);
                    bool dash = body.HasBuff(Prefabs.dash);
                    // The four icons cover ult on or off combined with dash on or off.
                    primary.icon = ult ? (dash ? Prefabs.burstR2 : Prefabs.burstR) : body.HasBuff(Prefabs.dash) ? Prefabs.burst2 : Prefabs.burst;
                }

                if (skillLocator)
                {
                    // The inherited indicator shows only while the zap override is active.
                    indicator.active = skillLocator.primary.skillDef == zap;
                }

                // Charge builds while moving or dashing, once a frame however many HUDs update: at
                // passiveChargeTime 12, a full meter takes 12 seconds of movement.
                if (chargeFrame != Time.frameCount && (dashing || (body.inputBank.moveVector != Vector3.zero && body.moveSpeed > Mathf.Epsilon))) 
                {
                    chargeFrame = Time.frameCount;
                    AddCharge(maxChargeValue / passiveChargeTime * Time.deltaTime);
                }
            }


            // The clamp runs even while paused or without a body, keeping the value within 0..1.
            chargeValue = Mathf.Clamp(chargeValue, 0f, maxChargeValue);

            if (barImage)
            {
                barImage.fillAmount = chargeValue / maxChargeValue;
            }

            if (currentCharge && (currentCharge.text != chargeValue.ToString()))
            {
                // Shown as a 0..100 integer rounded up, so 0.421 reads 43.
                currentCharge.text = Mathf.CeilToInt(chargeValue * 100).ToString();
            }

            // The bar is built only by the HUD that shows this body, and only when this body has
            // effective authority.
            if (self.targetBodyObject && self.targetBodyObject == gameObject && self.mainUIPanel && Util.HasEffectiveAuthority(self.targetBodyObject.GetComponent<NetworkIdentity>()))
            {
                if (!chargeBar)
                {
                    HealthBar vanilla = self.mainUIPanel.GetComponentInChildren<HealthBar>();
                    if (vanilla && vanilla.gameObject)
                    {
                        var vanillaHealthImages = vanilla.gameObject.GetComponentsInChildren<Image>();

                        // Setup waits until the vanilla health bar holds exactly five images.
                        if (!barSetupDone)
                        {
                            for (int i = 0; i < vanillaHealthImages.Length; i++)
                            {
                                if (vanillaHealthImages.Length == 5) barSetupDone = true;
                            }
                        }

                        if (barSetupDone)
                        {
                            // The clone is placed under the health bar's parent, so it inherits
                            // that bar's layout.
                            chargeBar = Instantiate(vanilla.gameObject, vanilla.gameObject.transform.parent);
                            chargeBar.name = "ChargeBar";

                            // Removing HealthBar stops the vanilla script from driving the clone,
                            // leaving only the images and text.
                            Destroy(chargeBar.GetComponent<HealthBar>());

                            TextMeshProUGUI[] barText = chargeBar.GetComponentsInChildren<TextMeshProUGUI>();

                            for (int i = 0; i < barText.Length; i++)
                            {
                                if (barText[i] && barText[i].gameObject)
                                {
                                    // The cloned health text objects are found by name and reused
                                    // to show the charge.
                                    if (barText[i].gameObject.name == "CurrentHealthText")
                                    {
                                        currentCharge = barText[i];
                                        currentCharge.text = "0";
                                    }

                                    if (barText[i].gameObject.name == "FullHealthText")
                                    {
                                        fullCharge = barText[i];
                                        fullCharge.text = "100";
                                    }
                                }
                            }

                            Image[] barImages = chargeBar.GetComponentsInChildren<Image>();

                            for (int i = 0; i < barImages.Length; i++)
                            {
                                if (barImages[i] && barImages[i].gameObject)
                                {
                                    // Only images 0 and 3 are kept. Image 3 becomes the
                                    // horizontally filled charge bar, and this needs at least four
                                    // images.
                                    if (barImages[i] != barImages[3] && barImages[i] != barImages[0])
                                    {
                                        Destroy(barImages[i].gameObject);
                                    }

                                    if (barImages[i] == barImages[3])
                                    {
                                        barImage = barImages[i];
                                        barImage.color = MainPlugin.characterColor;

                                        barImage.type = Image.Type.Filled;
                                        barImage.fillMethod = Image.FillMethod.Horizontal;
                                        barImage.fillCenter = false;
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        private void OnDisable()
        {
            base.OnDisable();

            On.RoR2.UI.HUD.Update -= HUD_Update;

            if (chargeBar)
            {
                // The cloned bar is destroyed along with the hook subscription.
                Destroy(chargeBar);
            }
        }
    }
}
