/// <summary>
/// Lets the score system name an achievement and mark it earned.
/// </summary>
public interface IAchievement
{
    string getName();

    void setEarned(bool earned, bool isReport);
}
