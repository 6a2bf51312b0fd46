/*
 * Shows a running clock in timerText between StartTimer and StopTimer, using unscaled time so it
 * keeps counting while the game is paused.
 */
using UnityEngine;
using TMPro;
public class TimeManager : MonoBehaviour
{
    [Header("计时设置")]
    public TMP_Text timerText;
    public TMP_Text timeSpendText;
    private bool _isTimerRunning = false;
    private float _timerStart;
    private float _finalTime;

    public void StartTimer()
    {
        _isTimerRunning = true;
        _timerStart = Time.unscaledTime;
    }

    // Update is called once per frame
    void Update()
    {
        if (_isTimerRunning)
        {
            float elapsedTime = Time.unscaledTime - _timerStart;
            UpdateTimer(elapsedTime);
        }
    }


    public void StopTimer()
    {
        _isTimerRunning = false;
        // The text is not refreshed here, so the display keeps the last frame's value.
        _finalTime = Time.unscaledTime - _timerStart;
    }

    void UpdateTimer(float time)
    {
        int minutes = (int)time / 60;
        // Example: 75.25 seconds shows 01:15:250; minutes are not capped at 59.
        int seconds = (int)time % 60;
        int milliseconds = (int)(time * 1000) % 1000;

        // 格式化显示
        timerText.text = string.Format("{0:00}:{1:00}:{2:000}", minutes, seconds, milliseconds);
    }

    public void DonotDisplayTime()
    {
        timerText.text = "";
        timeSpendText.text = "";
    }
}
