/// <summary>
/// Keeps the model blocking while active, with a block window that renews each time it expires;
/// each hit taken during the state adds a second to the window length, which Exit resets to three.
/// </summary>
public class BlockState : State
{
    float blockDelay = 3f;
    float blockTime;
    public override void Enter()
    {
        model.SetBlock(true);
        model.Health.OnDamage += AddBlockTime;
        model.StopMovement();
    }
    void AddBlockTime(int before, int after)
    {
        blockDelay += 1f;
    }
    public override void Tick()
    {
        if (UnityEngine.Time.time >= blockTime)
        {
            // blockTime starts at 0, so the first Tick opens a window at once.
            blockTime = UnityEngine.Time.time + blockDelay;
        }
    }
    public bool IsBlocking()
    {
        return UnityEngine.Time.time < blockTime;
    }
    public override void Exit()
    {
        model.SetBlock(false);
        model.Health.OnDamage -= AddBlockTime;
        blockDelay = 3f;
    }
}
