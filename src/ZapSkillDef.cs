using RoR2;
using RoR2.Skills;

namespace Zeri
{
    /// <summary>
    /// The primary's Zap override: ready only while the body's ZeriBehaviour tracks a target, since
    /// Zap fires at that target.
    /// </summary>
    internal class ZapSkillDef : SkillDef
    {
        public override bool IsReady(GenericSkill skillSlot)
        {
            ZeriBehaviour behaviour = skillSlot.GetComponent<ZeriBehaviour>();
            return behaviour && behaviour.trackingTarget && base.IsReady(skillSlot);
        }
    }
}
