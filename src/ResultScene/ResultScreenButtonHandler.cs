/*
 * Returns to the main menu through LevelLoader when its button is pressed.
 */
using UnityEngine;

namespace PrivoTro.DragonFire.ResultScene
{
    public class ResultScreenButtonHandler : MonoBehaviour
    {
        public void MainMenu()
        {
            LevelLoader.LoadMainMenu(true);
        }
    }
}
