/*
 * Switches touch between battle and menus each frame: while a pause, game-over or guide panel is
 * visible, UI touch is on and battle touch off, otherwise the reverse.
 */
using UnityEngine;
using UnityEngine.InputSystem;


public class TouchStatus : MonoBehaviour
{

    public UIManager uiManager;


    public static TouchStatus Instance;
    public bool battleCanTouch;
    public bool UICanTouch;

    public GameObject pausePanel;
    public GameObject gameOverPanel;
    public GameObject guidePanel;

    private void Awake()
    {
        // The last instance to wake becomes Instance, read by the touch controllers.
        Instance = this;
        
    }


    // Update is called once per frame
    void Update()
    {
        if(pausePanel.activeInHierarchy || gameOverPanel.activeInHierarchy || guidePanel.activeInHierarchy)
        {
            battleCanTouch = false;
            UICanTouch = true;
        }
        else
        {
            battleCanTouch = true;
            UICanTouch = false;
        }

    }
}
