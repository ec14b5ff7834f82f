/*
 * Checks the Escape key every tick and quits the application on the frame it is pressed.
 */
using UnityEngine;
using Zenject;

namespace TalreLin.AccountServices.MainMenu.Escape
{
    public class QuitApplicationOnEscapeController : ITickable
    {
        public void Tick()
        {
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                Application.Quit();
            }
        }
    }
}
