/// <summary>
/// One achievement's progress in the player profile: unlocked once currentValue reaches
/// valueCondition, or at once when valueCondition is 0.
/// </summary>
public class Achievement
{
    public string id;
    public int valueCondition;
    public int currentValue;
    public double percentCompleted;
    public bool unlocked;

    public Achievement()
    {
    }

    public Achievement(string id, int valueCondition)
    {
        this.id = id;
        this.valueCondition = valueCondition;
    }

    public bool getState()
    {
        return unlocked;
    }
}
