/*
 * Main body state that finds the body's state machine named "Slide" on entry and skips the normal
 * jump while that machine is in the Utility state.
 */
using EntityStates;
using RoR2;
using System.Linq;
using UnityEngine;
namespace Zeri
{
    internal class CharacterMain : GenericCharacterMain {
        private EntityStateMachine slide;
        private Texture2D thorns;
        public override void OnEnter()  {
            base.OnEnter();
            this.thorns = Assets.Load<Texture2D>("thorns");
     
            // Find returns null when no machine has that name, which is why ProcessJump tests
            // slide before reading its state.
            this.slide = gameObject.GetComponents<EntityStateMachine>().ToList().Find(x => x.customName == "Slide");
        }
        public override void HandleMovements() {
            if (base.characterBody.HasBuff(Prefabs.dash)) {}
            base.HandleMovements();
        }
        public override void ProcessJump()  {
            if (slide && slide.state is Utility){ }
            else base.ProcessJump();
        }
    }
}
