/*
 * Adds nothing to BaseScreen and behaves as a plain screen.
 */
using UnityEngine;

namespace UI.Screens
{
    internal class TitleBaseScreen : BaseScreen
    {
    }
}
