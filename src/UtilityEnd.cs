using EntityStates;
using UnityEngine;

namespace Zeri
{
    /// <summary>
    /// Ends Spark Surge: stops the dash's motion, then returns the machine to its main state.
    /// </summary>
    internal class UtilityEnd : BaseZeriState
    {
        private float duration = 0.1f;

        public override void OnEnter()
        {
            base.OnEnter();
            characterMotor.velocity = Vector3.zero;
            PlayAnimation("FullBody, Override", "UtilityEnd", "Utility", duration);
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            if (fixedAge >= duration && isAuthority)
            {
                outer.SetNextStateToMain();
            }
        }
    }
}
