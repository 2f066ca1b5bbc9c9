/*
 * Shows the current match time as mm:ss every frame, plus a slider that callers set.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UI.Screens
{
    internal class PlayBaseScreen : BaseScreen
    {
        [SerializeField] private Slider levelSlider;
        [SerializeField] Text timeText;
        void Update()
        {
            float time = Managers.GameManager.Instance.CurrentDuration;
            timeText.text = ((int)(time / 60f)).ToString("00") + ":" + ((int)(time % 60f)).ToString("00");
        }

        /// <summary>
        /// The value is assigned as given, so callers must pass it in the slider's own range.
        /// </summary>
        public void SetScore(float normalScore)
        {
            levelSlider.value = normalScore;
        }
    }
}
