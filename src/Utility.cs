using EntityStates;
using RoR2;
using UnityEngine;
using UnityEngine.Networking;

namespace Zeri
{
    /// <summary>
    /// Spark Surge: dashes along the aim, following up walls whose slope is at most maxWallAngle and
    /// stopping at steeper ones. A second press of the utility cancels. The dash buff is held at 5 s
    /// while dashing, so it lasts 5 s after the dash.
    /// </summary>
    internal class Utility : BaseZeriState
    {
        private float duration = 0.4f;
        private float speed = 30f;
        private float maxWallAngle = 75f;
        private float wallCheckDistance = 1.5f;
        private float buffDuration = 5f;
        private Vector3 dashDirection;
        private bool released;

        public override void OnEnter()
        {
            base.OnEnter();
            behaviour.dashing = true;
            dashDirection = Vector3.ProjectOnPlane(GetAimRay().direction, Vector3.up).normalized;
            if (dashDirection == Vector3.zero) dashDirection = transform.forward;
            PlayAnimation("FullBody, Override", "Utility", "Utility", duration);
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            if (NetworkServer.active) characterBody.AddTimedBuff(Prefabs.dash, buffDuration);
            if (!isAuthority) return;

            // The press that started the dash must be let go before a new press cancels it.
            if (!inputBank.skill3.down) released = true;
            if ((released && inputBank.skill3.down) || fixedAge >= duration)
            {
                outer.SetNextState(new UtilityEnd());
                return;
            }

            Vector3 direction = dashDirection;
            if (Physics.Raycast(new Ray(characterBody.footPosition + Vector3.up * 0.5f, dashDirection), out RaycastHit hit, wallCheckDistance, LayerIndex.world.mask))
            {
                if (Vector3.Angle(hit.normal, Vector3.up) > maxWallAngle)
                {
                    outer.SetNextState(new UtilityEnd());
                    return;
                }
                direction = Vector3.ProjectOnPlane(dashDirection, hit.normal).normalized;
            }
            // No falling while the dash lasts, so a climb is not pulled back down.
            if (characterMotor.velocity.y < 0) characterMotor.velocity.y = 0;
            characterMotor.rootMotion += direction * speed * Time.fixedDeltaTime;
        }

        public override void OnExit()
        {
            behaviour.dashing = false;
            base.OnExit();
        }

        public override InterruptPriority GetMinimumInterruptPriority()
        {
            return InterruptPriority.PrioritySkill;
        }
    }
}
