/*
 * On a 2D trigger contact, a Ding-tagged spell calls Frozen on a Data component on the touched
 * object itself; every spell then calls KnockOut on Data found on the touched object or its
 * parents, skipping objects tagged Enemy, parry, Ding or Player.
 */
using UnityEngine;

public class Spell : MonoBehaviour
{
    private void OnTriggerEnter2D(Collider2D other)
    {
        if (gameObject.CompareTag("Ding"))
        {
            other.GetComponent<Data>()?.Frozen();
        }

        EnemySolidStone(other);
    }

    private void EnemySolidStone(Collider2D other)
    {
        if (other.CompareTag("Enemy") || other.CompareTag("parry") 
                                      || other.CompareTag("Ding") 
                                      || other.CompareTag("Player"))
        {
            return; 
        }
        
        var data = other.GetComponentInParent<Data>();
        if (data != null)
        {
            data.KnockOut();
        }
        else
        {
            Debug.LogWarning("未找到 Data 组件", other);
        }
    }

}
