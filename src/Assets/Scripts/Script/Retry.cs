/*
 * Pause and game-over panel. Update mirrors open onto the background every frame. PauseGame
 * applies the current open value, so callers set open first. When open, it lowers the player's
 * audio if still alive, writes the time survived and Luciole count, frees the cursor and freezes
 * time. When closed, it resets pitch and volume to 1, confines the cursor and resumes time.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Script
{
    public sealed class Retry : MonoBehaviour
    {
        public bool open;
        public GameObject player;
        public GameObject pauseBackground;
        
        public Text time;
        public Text nbLucioles;



        private void Update()
        {
            pauseBackground.SetActive(open);
        }

        internal void PauseGame()
        {
            if (open)
            {
                // Ded already lowers the audio, so it is lowered here only for a living player to
                // avoid doing it twice.
                if (player.GetComponent<Player>().isAlive)
                {
                    player.GetComponent<AudioSource>().pitch = player.GetComponent<AudioSource>().pitch / 2;
                    player.GetComponent<AudioSource>().volume = player.GetComponent<AudioSource>().volume / 1.2f;
                }

                // Whole minutes and leftover seconds, truncated: 125.4 s shows "2 min 5 sec
                // survived".
                time.text = ((int) (player.GetComponent<Player>().timePlay / 60)).ToString() + " min " +
                            ((int) (player.GetComponent<Player>().timePlay % 60)).ToString() + " sec survived";
                nbLucioles.text = player.GetComponent<Player>().lucioleCollect + "/" +
                                  player.GetComponent<Player>().nbLucioleVictory + " souls recover";

                Cursor.lockState = CursorLockMode.None;
                Time.timeScale = 0f;
            }
            else
            {
               
                player.GetComponent<AudioSource>().pitch = 1;
                player.GetComponent<AudioSource>().volume = 1f;
                Cursor.lockState = CursorLockMode.Confined;
                Time.timeScale = 1f;
            }
        }
    }
}
