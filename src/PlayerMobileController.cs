/*
 * Derives from Character and adds no members of its own.
 */
using UnityEngine;


public class PlayerMobileController : Character
{
}
