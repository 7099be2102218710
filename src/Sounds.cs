/*
 * Holds the event names as string constants, each equal to its own identifier, so the code that
 * posts a sound passes a compile-time name rather than a typed literal. Nothing here checks that
 * the sound bank holds these events.
 */
namespace Zeri
{
    /// <summary>
    /// Names of the sound events in the Zeri sound bank that the code posts.
    /// </summary>
    internal static class Sounds
    {
        /// <summary>
        /// Each value must match the event's name in the bank exactly, since posting looks the
        /// event up by this string.
        /// </summary>
        public const string Play_Zeri_Q_Cast = "Play_Zeri_Q_Cast";
        public const string Play_Zeri_Q_Cast_Emp = "Play_Zeri_Q_Cast_Emp";
        public const string Play_Zeri_W_Cast = "Play_Zeri_W_Cast";
        public const string Play_Zeri_W_Fire = "Play_Zeri_W_Fire";
        public const string Play_Zeri_R_Cast = "Play_Zeri_R_Cast";
        public const string Play_Zeri_R_Buff_Loop = "Play_Zeri_R_Buff_Loop";
        public const string Play_Zeri_R_Buff_End = "Play_Zeri_R_Buff_End";
        public const string Play_Zeri_Zap_Gain = "Play_Zeri_Zap_Gain";
        public const string Play_Zeri_Zap_Cast = "Play_Zeri_Zap_Cast";
        public const string Play_Zeri_Zap_Hit = "Play_Zeri_Zap_Hit";
        public const string Play_Zeri_SlideStep = "Play_Zeri_SlideStep";
        public const string Play_Zeri_Recall = "Play_Zeri_Recall";
    }
}
