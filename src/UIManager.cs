using UnityEngine;
using UnityEngine.UI;
using UnityEngine.InputSystem;


public class UIManager : MonoBehaviour
{
    public PlayerInputControl inputControl;
    public PlayerStatBar playerStatBar;
    public EnemyStatBar enemyStatBar;

    public GameObject pausePanel;
    public GameObject guidePanel;
    public Slider volumeSlider;

    [Header("平台切换")]
    public GameObject mobileTouch;
    public GameObject spawnerMobile;
    public GameObject spawnerWin;
    public GameObject skillNumOnWindows;
    public bool onComputer; 
    public bool onMobilePhone;

    [Header("广播")]
    public VoidEvent pauseEvent;

    [Header("事件监听")]
    public DataEvent dataEvent;
    
    public FloatEventSO syncVolumeEvent;
    

    private void Awake()
    {
        inputControl = new PlayerInputControl();
        inputControl.PlayerInput.Esc.started += Pause;

#if UNITY_STANDALONE_WIN || UNITY_EDITOR
        mobileTouch.SetActive(false);
        spawnerMobile.SetActive(false);
        spawnerWin.SetActive(true);
        skillNumOnWindows.SetActive(true);
        onComputer = true;
        onMobilePhone = false;
#endif

    }
    private void OnEnable()
    {
        dataEvent.onEventRaised += OnPlayerHealthEvent;
        dataEvent.onEventRaised += OnEnemyHealthEvent;
        syncVolumeEvent.OnEventRaised += OnSyncVolumeEvent;

        inputControl.Enable();
    }

    private void Pause(InputAction.CallbackContext context)
    {
        Debug.Log("暂停");
        TogglePausePanel();
    }
    private void OnSyncVolumeEvent(float amount)
    {
        volumeSlider.value = (amount + 80) / 100;
    }

    private void OnDisable()
    {
        dataEvent.onEventRaised -= OnPlayerHealthEvent;
        dataEvent.onEventRaised -= OnEnemyHealthEvent;
        syncVolumeEvent.OnEventRaised -= OnSyncVolumeEvent;

        inputControl.Disable();
    }

    private void OnPlayerHealthEvent(Data data)
    {
        if(data.CompareTag("Player"))
            playerStatBar.OnHealthChange(data.currentHealth / data.maxHealth);
    }

    private void OnEnemyHealthEvent(Data data)
    {
        if (data.CompareTag("Enemy"))
            enemyStatBar.OnHealthChange(data.currentHealth / data.maxHealth);
    }

    public void TurnOffGuide()
    {
        guidePanel.SetActive(false);
        pausePanel.SetActive(true);
    }

    public void ViewGuideWhenPause()
    {
        if(pausePanel.activeInHierarchy)
        {
            pausePanel.SetActive(false);
            guidePanel.SetActive(true);

            Time.timeScale = 0f;

        }
    }

    public void TogglePausePanel()
    {
        if (pausePanel.activeInHierarchy)
        {
            pausePanel.SetActive(false);
            Time.timeScale = 1f;
            
        }
        else
        {
            pauseEvent.RaisedEvent();
            pausePanel.SetActive(true);
            Time.timeScale = 0f;
            
        }
    }




}
