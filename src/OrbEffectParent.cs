/*
 * Copies its duration and the start transform's position onto the sibling OrbEffect every frame,
 * so the effect starts from a transform that may move.
 */
using RoR2.Orbs;
using UnityEngine;

namespace Zeri
{
    internal class OrbEffectParent : MonoBehaviour
    {
        public Transform startTransform;

        public float duration = 0.3f;

        private OrbEffect orb;
        private void Awake()
        {
            orb = GetComponent<OrbEffect>();
        }

        private void Update()
        {
            if (orb && startTransform)
            {
                orb.duration = duration;
                orb.startPosition = startTransform.position;
            }
        }
    }
}
