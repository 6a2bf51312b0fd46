/*
 * Raises the player's sounds on the player audio channel. Hit and death sounds also raise a hit
 * clip on the enemy channel, and a jump queues its landing sound one real-time second later.
 */
using System.Collections;
using UnityEngine;

public class PlayerAudio : MonoBehaviour
{
    [Header("事件监听")]
    public AudioEvent enemyAudioEvent;
    public AudioEvent playerAudioEvent;

    [Header("攻击音效")]
    public AudioClip multi_attack;
    public AudioClip wk_voice_attack;

    [Header("闪避音效")]
    public AudioClip wk_parry;
    public AudioClip wk_perfect_dodge;
    public AudioClip wk_appel;
    public AudioClip wk_jumpup;

    public AudioClip wk_jumpdown;

    [Header("法术音效")]
    public AudioClip wk_fashu_tttb_success;

    [Header("人物声音")]
    public AudioClip wk_voice_hurt;
    public AudioClip wk_behit1;
    public AudioClip wk_die;

    public void PlayAttackAudio(int index, int ballCount)
    {
        // Two or more balls always take priority: with index 3 and ballCount 2, only multi_attack
        // plays.
        if (ballCount >= 2)
        {
            playerAudioEvent.RaisedEvent(multi_attack);
            return;
        }

        // A single-ball attack is voiced only at index 3; every other index stays silent.
        if (index == 3)
        {
            playerAudioEvent.RaisedEvent(wk_voice_attack);
        }
    }

    public void PlayPerfectDodgeAudio()
    {
        playerAudioEvent.RaisedEvent(wk_perfect_dodge);
    }

    public void PlayParryAudio()
    {
        playerAudioEvent.RaisedEvent(wk_parry);
    }

    public void PlayAppelAudio()
    {
        playerAudioEvent.RaisedEvent(wk_appel);
    }

    public void PlayKnockOutAudio()
    {
        playerAudioEvent.RaisedEvent(wk_fashu_tttb_success);
    }

    public void PlayJumpUpAudio()
    {
        playerAudioEvent.RaisedEvent(wk_jumpup);
        StartCoroutine(WaitJumpDown());
    }

    private IEnumerator WaitJumpDown()
    {
        // Real time, so the landing sound keeps its 1-second delay even when time is slowed or
        // frozen.
        yield return new WaitForSecondsRealtime(1f);

        PlayJumpDownAudio();
    }

    public void PlayJumpDownAudio()
    {
        playerAudioEvent.RaisedEvent(wk_jumpdown);
    }

    public void PlayHurtAudio()
    {
        playerAudioEvent.RaisedEvent(wk_voice_hurt);
        // The impact sound goes on the enemy channel so it does not cut off the hurt voice on the
        // player channel.
        enemyAudioEvent.RaisedEvent(wk_behit1);
    }

    public void PlayDieAudio()
    {
        playerAudioEvent.RaisedEvent(wk_die);
        enemyAudioEvent.RaisedEvent(wk_behit1);
    }
}
