/*
 * Plays footstep and recall sounds on its GameObject and hides a props object. The recall playing
 * ID is kept so disabling the component stops that sound.
 */
using RoR2;
using RoR2.Skills;
using UnityEngine;

namespace Zeri
{
    internal class ZeriModelBehaviour : MonoBehaviour
    {
        uint ID;
        public GameObject props;

        public void Footslide()
        {
            AkSoundEngine.PostEvent(Sounds.Play_Zeri_SlideStep, gameObject);
        }

        public void PlayRecall()
        {
            ID = AkSoundEngine.PostEvent(Sounds.Play_Zeri_Recall, gameObject);
        }

        public void HideProps()
        {
            props.SetActive(false);
        }

        private void OnDisable()
        {
            AkSoundEngine.StopPlayingID(ID);
        }
    }
}
