/*
 * Decides what a hitbox does when it touches another trigger. The hitbox's parent holds the
 * attacker's Data. If the attacker is frozen, the hitbox switches itself off. A parry collider
 * hands the parry to the defender, and a hard part plays a knock-out sound. Anything else is
 * damaged and plays its hurt sound.
 */
using UnityEngine;

public class Attack : MonoBehaviour
{
    public int Damage;
    private Data myData;
    private GameObject parentGameObject;

    private void Awake()
    {
        myData = GetComponentInParent<Data>();
        // The hitbox must sit under a parent object, because transform.parent is dereferenced here
        // and in OnTriggerEnter2D.
        parentGameObject = transform.parent.gameObject;
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        // 攻击方被冻结则关闭攻击判定并退出
        if (myData.isFrozen)
        {
            // A deactivated hitbox sends no further trigger events until something turns it back
            // on.
            gameObject.SetActive(false);
            return;
        }

        // 检查碰撞对象是否是弹反判定
        if (other.CompareTag("parry"))
        {
            Data otherData = other.GetComponentInParent<Data>();
            if (otherData != null)
            {
                // This Data belongs to the side that owns the parry collider, so the defender
                // enters the parry state and no damage is dealt.
                otherData.Parry();
            }

            return; // 如果是弹反，直接返回，不再执行后续逻辑
        }
        // 检查是否是不可被击打部位
        else if (other.CompareTag("solidStone"))
        {
            // 如果是玩家的攻击
            if (transform.parent.gameObject.CompareTag("Player"))
            {
                EnemyAudio enemyAudio = other.GetComponentInParent<EnemyAudio>();
                if (enemyAudio != null)
                {
                    enemyAudio.PlayKnockOutAudio();
                }
            }
            // 如果是敌人的攻击
            else if (transform.parent.gameObject.CompareTag("Enemy"))
            {
                PlayerAudio playerAudio = other.GetComponentInParent<PlayerAudio>();
                if (playerAudio != null)
                {
                    playerAudio.PlayKnockOutAudio();
                }
            }

            return;
        }

        // Damage only reaches a Data on the struck collider's own object. The hurt sound below is
        // looked up through parents, so it can play even when no damage is dealt.
        Data targetData = other.GetComponent<Data>();
        if (targetData != null)
        {
            targetData.TakeDamage(this);
        }

        // 检查碰撞对象是否拥有 EnemyAudio 组件
        var enemy = other.GetComponentInParent<EnemyAudio>();
        if (enemy != null)
        {
            enemy.PlayHurtAudio();
        }
    }
}
