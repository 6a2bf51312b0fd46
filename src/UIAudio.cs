/*
 * Raises UI sounds on its audio channel, currently just the battle-win clip.
 */
using UnityEngine;

public class UIAudio : MonoBehaviour
{
    [Header("事件监听")]
    public AudioEvent audioEvent;

    [Header("全局音效")]
    public AudioClip battle_win;

    public AudioClip comfirm;

    public void PlayBattlewinAudio()
    {
        audioEvent.RaisedEvent(battle_win);
    }
}
