/*
 * Plays parry sounds when a parry collider is touched by an opponent's attack part. A player's
 * collider reacts to an attacking enemy, and an enemy's collider reacts to the attacking player.
 * Both checks run on every contact and only play audio; no health or parry state changes here.
 */
using UnityEngine;

public class Parry : MonoBehaviour
{
    private void OnTriggerEnter2D(Collider2D other)
    {
        PlayerParry(other);
        EnemyParry(other);
    }

    private void PlayerParry(Collider2D other)
    {
        // 如果没有父对象则直接返回
        if (transform.parent == null)
        {
            return;
        }

        bool isObjParry = other.CompareTag("parry");
        bool isObjEnemy = other.CompareTag("Enemy");

        // Colliders tagged parry or Enemy are skipped, so only other colliders whose parents carry
        // an Enemy component count.
        if(isObjParry || isObjEnemy)
        {
            return;
        }

        // 获取碰撞到的敌人数据
        Enemy enemyData = other.GetComponentInParent<Enemy>();
        if (enemyData == null)   //碰撞到的不是敌人则退出
        {
            return;
        }

        // 如果碰撞到的敌人数据的攻击状态为开启，则触发玩家的弹反效果
        bool isParentPlayer = transform.parent.CompareTag("Player");
        // isAttack is read only at the moment of entry, so an enemy that starts attacking while
        // already overlapping does not trigger the sound.
        if (enemyData.isAttack && isParentPlayer)     //如果敌人攻击且自身为玩家，则播放玩家反音效
        {
            PlayerAudio playerAudio = transform.parent.GetComponent<PlayerAudio>();
            if (playerAudio != null)
            {
                playerAudio.PlayParryAudio();
            }
        }
    }

    private void EnemyParry(Collider2D other)
    {
        // 如果没有父对象则直接返回
        if (transform.parent == null)
        {
            return;
        }

        bool isObjParry = other.CompareTag("parry");
        bool isObjPlayer = other.CompareTag("Player");

        // The same filter as PlayerParry, mirrored: parry and Player tags are skipped.
        if (isObjParry || isObjPlayer)
        {
            return;
        }

        // 获取碰撞到的玩家数据
        Character characterData = other.GetComponentInParent<Character>();
        if (characterData == null)   //碰撞到的不是玩家则退出
        {
            return;
        }

        // 如果碰撞到的玩家数据的攻击状态为开启，则触发敌人的弹反效果
        bool isParentEnemy = transform.parent.CompareTag("Enemy");

        if (characterData.isAttack && isParentEnemy)     //如果玩家攻击且自身为敌人，则播放敌人弹反音效
        {
            EnemyAudio enemyAudio = transform.parent.GetComponent<EnemyAudio>();
            if (enemyAudio != null)
            {
                enemyAudio.PlayParryAudio();
            }
        }
    }
}
