/*
 * Plays enemy sounds on the enemy and player audio channels. A freeze plays a hit sound and starts
 * a watcher that polls the Data component's isFrozen flag every 0.1 seconds of real time. If the
 * freeze ends within 2 seconds, the watcher plays the break sound. Otherwise it plays the
 * continuing sound and keeps watching until 5 seconds.
 */
using System.Collections;
using UnityEngine;

public class EnemyAudio : MonoBehaviour
{
    private Data data;
    /// <summary>
    /// Holds the running freeze watcher so PlayBreakFrozenAudio can stop it.
    /// </summary>
    private Coroutine frozenCoroutine;
    [Header("事件监听")]
    public AudioEvent enemyAudioEvent;
    public AudioEvent playerAudioEvent;

    [Header("闪避音效")]
    [SerializeField]
    private AudioClip wk_parry;

    [SerializeField]
    private AudioClip wk_dodge;

    [SerializeField]
    private AudioClip wk_appel;

    [Header("受击音效")]
    [SerializeField]
    private AudioClip wk_behit1;

    [SerializeField]
    private AudioClip wk_behit2;

    [Header("法术音效")]
    [SerializeField]
    private AudioClip wk_fashu_tttb_success;
    [SerializeField]
    private AudioClip wk_fashu_tttb;
    [SerializeField]
    private AudioClip wk_fashu_dss_hit;

    [SerializeField]
    private AudioClip wk_fashu_dss_continue;
    [SerializeField]
    private AudioClip wk_fashu_dss_break;

    private void Awake()
    {
        data = GetComponent<Data>();
    }

    public void PlayParryAudio()
    {
        enemyAudioEvent.RaisedEvent(wk_parry);
    }

    public void PlayDodgeAudio()
    {
        enemyAudioEvent.RaisedEvent(wk_dodge);
    }

    public void PlayAppelAudio()
    {
        enemyAudioEvent.RaisedEvent(wk_appel);
    }

    public void PlayOnFrozenAudio()
    {
        enemyAudioEvent.RaisedEvent(wk_fashu_dss_hit);

        frozenCoroutine = StartCoroutine(WaitFrozenContinue());
    }

    /// <summary>
    /// Also called by the watcher itself, which then stops itself and ends with yield break.
    /// </summary>
    public void PlayBreakFrozenAudio()
    {
        Debug.Log("破定音效");
        enemyAudioEvent.RaisedEvent(wk_fashu_dss_break);

        if (frozenCoroutine != null)
        {
            StopCoroutine(frozenCoroutine);
            frozenCoroutine = null;
        }
    }

    private IEnumerator WaitFrozenContinue()
    {
        float timer = 0f;
        while (timer < 2f)
        {
            yield return new WaitForSecondsRealtime(0.1f); // 使用WaitForSecond 不受Time.scale的影响
            timer += 0.1f;
            if (!data.isFrozen)
            {
                PlayBreakFrozenAudio();
                yield break; // 终止协程
            }
        }

        // Reached only if the enemy is still frozen after about 20 polls, roughly 2 seconds.
        enemyAudioEvent.RaisedEvent(wk_fashu_dss_continue);

        // The timer carries on from 2, so this phase adds about 3 seconds; after it ends, no
        // further sound plays.
        while (timer < 5f)
        {
            yield return new WaitForSecondsRealtime(0.1f); // 使用WaitForSecond 不受Time.scale的影响
            timer += 0.1f;
            if (!data.isFrozen)
            {
                PlayBreakFrozenAudio();
                yield break; // 终止协程
            }
        }
    }

    public void PlayKnockOutAudio()
    {
        Debug.Log("触发铜头音效");
        enemyAudioEvent.RaisedEvent(wk_fashu_tttb_success);
    }

    public void PlayHurtAudio()
    {
        // The hit is heard on both channels: behit2 on the player channel and behit1 on the enemy
        // channel.
        playerAudioEvent.RaisedEvent(wk_behit2);
        enemyAudioEvent.RaisedEvent(wk_behit1);
    }

    public void PlayDieAudio()
    {
    }
}
