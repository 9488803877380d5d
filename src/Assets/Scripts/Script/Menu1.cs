/*
 * Two buttons for after a game: Play reloads the "Main" scene and Quit goes to the "Menu" scene.
 * Both set Time.timeScale back to 1, because the retry and victory screens freeze it at 0.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Script
{
    public sealed class Menu1 : MonoBehaviour
    {

        public Button play;
        public Button quit;

        private void Start()
        {
            play.onClick.AddListener(Play);
            quit.onClick.AddListener(Quit);
        }

        public static void Quit()
        {
            SceneManager.LoadScene("Menu");
            Time.timeScale = 1f;
        }

        public static void Play()
        {
            SceneManager.LoadScene("Main");
            Time.timeScale = 1f;
        }
    }
}
