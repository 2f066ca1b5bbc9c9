/*
 * Shows the result of the last match: onShowing picks a background and a winner line, and Update
 * shows the last match's length as minutes and seconds.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UI.Screens
{
    public class GameOverScreen : BaseScreen
    {
        [SerializeField] Text WinnerText;
        [SerializeField] Text timeText;
        [SerializeField] Sprite policeSprite;
        [SerializeField] Sprite protestorSprite;

        [SerializeField] public Image winBackground;
        // Use this for initialization
        void Start()
        {

        }

        // Update is called once per frame
        void Update()
        {
            float time = Managers.GameManager.Instance.LastDuration;
            // Both parts are truncated, not rounded: 125.7 seconds gives 2 and 5, shown as
            // "02:05".
            timeText.text = ((int)(time / 60f)).ToString("00") + ":" + ((int)(time % 60f)).ToString("00");
        }

        public override void onShowing()
        {
            base.onShowing();

            // Any winner other than the police is shown as a protestor win.
            if (Managers.GameManager.Instance.LastWinner == Managers.GameManager.Winner.Police)
            {
                winBackground.sprite = policeSprite;
                WinnerText.text = "Police Win!";
            }
            else
            {
                winBackground.sprite = protestorSprite;
                WinnerText.text = "Protestors Win!";
            }
        }
    }
}
