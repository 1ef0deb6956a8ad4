/*
 * Toggles a pause screen: each pauseGame call flips isPaused, showing or hiding pauseScreen,
 * stopping or restoring game time, and unlocking or locking the cursor.
 */
using UnityEngine;
using UnityEngine.UI;

public class resumeButton : MonoBehaviour
{
    public bool isPaused;
    public GameObject pauseScreen;
    public Button rButton;

    public void pauseGame()
    {
        if (isPaused)
        {
            pauseScreen.SetActive(false);
            Time.timeScale = 1;
            isPaused = false;

            Cursor.lockState = CursorLockMode.Locked;
        }
        else
        {
            pauseScreen.SetActive(true);
            // A timeScale of zero makes Time.deltaTime zero, so movement scaled by it stops.
            Time.timeScale = 0;
            isPaused = true;

            Cursor.lockState = CursorLockMode.None;
        }
    }

    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
