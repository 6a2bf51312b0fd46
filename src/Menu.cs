/*
 * Puts UI focus on the new-game button whenever the menu is enabled, and quits the application on
 * request.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

public class Menu : MonoBehaviour
{
    public GameObject newGameButton;
    private void OnEnable()
    {
        EventSystem.current.SetSelectedGameObject(newGameButton);
    }

    public void ExitGame()
    {
        Debug.Log("Quit!");
        // Has no effect inside the Editor, so the log is what confirms the call there.
        Application.Quit();
    }
}
