/*
 * Main menu that wires four buttons in Start. Play loads the "Main" scene and Quit exits the
 * application. Tutorial and Credits each show their own panel and hide the other, so at most one
 * of the two is open.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Script
{
    public sealed class Menu : MonoBehaviour
    {
        public Button play;
        public Button tutorial;
        public Button credits;
        public Button quit;

        public GameObject tutorialPanel;
        public GameObject creditsPanel;


        // Start is called before the first frame update
        private void Start()
        {
            play.onClick.AddListener(Play);
            tutorial.onClick.AddListener(Tutorial);
            credits.onClick.AddListener(Credits);
            quit.onClick.AddListener(Quit);
        }

        private static void Quit()
        {
            // Application.Quit does nothing inside the editor.
            Application.Quit();
        }

        private void Credits()
        {
            creditsPanel.SetActive(true);
            tutorialPanel.SetActive(false);
        }

        private void Tutorial()
        {
            tutorialPanel.SetActive(true);
            creditsPanel.SetActive(false);
        }

        private static void Play()
        {
            SceneManager.LoadScene("Main");
        }
    }
}
