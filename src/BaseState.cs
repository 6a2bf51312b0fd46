/// <summary>
/// One state of the enemy's state machine. Enemy calls OnEnter when it switches to the state,
/// LogicUpdate from Update, PhysicsUpdate from FixedUpdate, and OnExit when it leaves.
/// </summary>
public abstract class BaseState
{
    protected Enemy currentEnemy;

    public abstract void OnEnter(Enemy enemy);
    public abstract void LogicUpdate();
    public abstract void PhysicsUpdate();
    public abstract void OnExit();
}
