/// <summary>
/// Names nine NPC states: movement, combat actions, getting hurt and idling, numbered from zero.
/// </summary>
public enum NPCstate
{
	move,
	run,
	combo,
	attack,
	evade,
	hurt,
	idle,
	parry,
	spell
}
