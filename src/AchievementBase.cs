/// <summary>
/// An achievement the game services keep in step with the game; the service's progress comes in
/// either as a 0..1 fraction or as a step count.
/// </summary>
public abstract class AchievementBase
{
    public string ID;

    public abstract void Refresh(float servicePercentageComplete);

    public abstract void Refresh(int serviceStepsComplete);
}
