using UnityEngine;

public class PerfectDodge : MonoBehaviour
{
    private void OnTriggerEnter2D(Collider2D other)
    {
        // 如果碰撞到的是不可击打部位、弹反判定或敌人本体则退出
        if (other.CompareTag("solidStone") || other.CompareTag("parry") || other.CompareTag("Enemy"))
        {
            return;
        }

        // Runs once when an attack enters the sensor and starts the clip at frame 0. Requires Data
        // in a parent.
        gameObject.GetComponentInParent<Data>().PerfectDodge();
    }
}
