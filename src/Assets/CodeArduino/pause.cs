/*
 * Runs the pause menu of the match. Escape shows pauseScreen and stops time, and the resume button
 * hides it and restores time. The quit button raises the break_thread flags of both controller
 * classes, then quits. Every frame, even while paused, the five toggles are copied onto the robots
 * of openController or light3DController, chosen by isOpen, and onto the crowd sound. The toggles
 * therefore override any other change to those settings.
 */
using UnityEngine;
using UnityEngine.UI;

public class pause : MonoBehaviour
{
    public bool isOpen;
    public bool isPaused;
    public GameObject pauseScreen;
    public GameObject gameController;
    public Button rButton;
    public Button quitButton;
    public Toggle robot1;
    public Toggle robot2;
    public Toggle AI;
    public Toggle Damage;
    public Toggle Sound;

    public AudioSource crowdSound;
    public bool is2D = false;

    /// <summary>
    /// Restores normal time; only the resume button leads here, since Escape only pauses.
    /// </summary>
    public void resumeGame()
    {
        pauseScreen.SetActive(false);
        Time.timeScale = 1;
        isPaused = false;
    }

    /// <summary>
    /// Guarded by isPaused so repeated Escape presses do nothing. timeScale 0 freezes physics and
    /// scaled time, while Update() methods keep running.
    /// </summary>
    public void pauseGame()
    {
        if(!isPaused)
        {
            pauseScreen.SetActive(true);
            Time.timeScale = 0;
            isPaused = true;
        }
    }

    /// <summary>
    /// Raises break_thread on both controller classes, not just the one in use, before quitting.
    /// </summary>
    public void quitGame()
    {
        openController.break_thread = true;
        light3DController.break_thread = true;
        Application.Quit();
    }

    private void Start()
    {
        
        pauseScreen.SetActive(false);
        rButton.onClick.AddListener(resumeGame);
        quitButton.onClick.AddListener(quitGame);
    }
    

    // Update is called once per frame
    void Update()
    {
        if (Input.GetKeyDown("escape"))
        {
            pauseGame();
        }



        // isOpen picks which controller's robots the toggles act on. Only robots A1 and A2 can be
        // switched off, while the Damage toggle sets damageActive on all four.
        if (isOpen)
        {

            if(robot1.isOn)
            {
                openController.orobotA1.gameObject.SetActive(true);
            }
            else
            {
                openController.orobotA1.gameObject.SetActive(false);
            }

            if (robot2.isOn)
            {
                openController.orobotA2.gameObject.SetActive(true);
            }
            else 
            {
                openController.orobotA2.gameObject.SetActive(false);
            }

            if (AI.isOn)
            {
                openController.ai = true;
            }
            else
            {
                openController.ai = false;
            }

            if (Damage.isOn)
            {
                openController.orobotA1.damageActive = true;
                openController.orobotA2.damageActive = true;
                openController.orobotB1.damageActive = true;
                openController.orobotB2.damageActive = true;
            }
            else
            {
                openController.orobotA1.damageActive = false;
                openController.orobotA2.damageActive = false;
                openController.orobotB1.damageActive = false;
                openController.orobotB2.damageActive = false;
            }

            // Sound is handled the same way in both branches; a switched-off toggle mutes the
            // crowd instead of stopping it.
            if (Sound.isOn)
            {
                crowdSound.mute = false;
            }
            else
            {
                crowdSound.mute = true;
            }
        }
        else
        {
            if (robot1.isOn)
            {
                light3DController.robotA1.gameObject.SetActive(true);
            }
            else
            {
                light3DController.robotA1.gameObject.SetActive(false);
            }

            if (robot2.isOn)
            {
                light3DController.robotA2.gameObject.SetActive(true);
            }
            else
            {
                light3DController.robotA2.gameObject.SetActive(false);
            }

            if (AI.isOn)
            {
                light3DController.ai = true;
            }
            else
            {
                light3DController.ai = false;
            }

            if (Damage.isOn)
            {
                light3DController.robotA1.damageActive = true;
                light3DController.robotA2.damageActive=true;
                light3DController.robotB1.damageActive=true;
                light3DController.robotB2.damageActive=true;
            }
            else
            {
                light3DController.robotA1.damageActive = false;
                light3DController.robotA2.damageActive = false;
                light3DController.robotB1.damageActive = false;
                light3DController.robotB2.damageActive = false;
            }

            if (Sound.isOn)
            {
                crowdSound.mute = false;
            }
            else
            {
                crowdSound.mute = true;
            }
        }
    }
}
