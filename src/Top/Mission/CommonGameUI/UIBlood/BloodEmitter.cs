/*
 * Shows one blood splash per Emit by starting a random particle that is not already fading; when
 * all are busy the call does nothing. Stop clears every particle at once.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Brarorix.Top.Mission.CommonGameUI.UIBlood
{
    public class BloodEmitter : MonoBehaviour
    {
        [SerializeField] private List<UIPseudoparticle> bloodImagesList;
        [SerializeField] private float fadeTime;

        public void Emit()
        {
            var freeImages = bloodImagesList.FindAll(item => item.IsFree);
            if (freeImages.Count <= 0)
                return;

            freeImages[Random.Range(0, freeImages.Count)].Emit(fadeTime);
        }

        public void Stop()
        {
            for (int i = 0; i < bloodImagesList.Count; i++)
            {
                bloodImagesList[i].Stop();
            }
        }
    }
}
