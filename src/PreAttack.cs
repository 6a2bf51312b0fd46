/*
 * Receives trigger-stay callbacks but takes no action on any contact.
 */
using UnityEngine;

public class PreAttack : MonoBehaviour
{
    private void OnTriggerStay2D(Collider2D other)
    {
        
    }
}
