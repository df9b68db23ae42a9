using UnityEngine;
using UnityEngine.UI;

namespace Brarorix.Top.Mission.SkillUIPanel
{
    /// <summary>
    /// Bar of an upgradable value: one fill shows the current level, a second one the next level.
    /// </summary>
    public class UpgradableValueProgressBar : MonoBehaviour
    {
        [SerializeField] private Image currentFill;
        [SerializeField] private Image nextFill;

        /// <summary>
        /// Empties both fills.
        /// </summary>
        public void Init()
        {
            SetFill(currentFill, 0f);
            SetFill(nextFill, 0f);
        }

        /// <summary>
        /// Fills in proportion to the range min..max; the next level is capped at max.
        /// </summary>
        public void SetValue(int current, int next, int min, int max)
        {
            SetFill(currentFill, Mathf.InverseLerp(min, max, current));
            SetFill(nextFill, Mathf.InverseLerp(min, max, Mathf.Min(next, max)));
        }

        private static void SetFill(Image image, float value)
        {
            if (image != null)
            {
                image.fillAmount = value;
            }
        }
    }
}
