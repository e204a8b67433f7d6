/// <summary>
/// Component with a difficulty. InteractWithHero returns true only when the hero value strictly
/// exceeds it, so equal values give false.
/// </summary>
public abstract class DifficultySlotComponent : SlotComponent
{
    public int difficulty;

    public bool InteractWithHero(int heroCalculation)
    {
        return difficulty < heroCalculation;
    }
}
