/// <summary>
/// One undo step: the histories that one edit made, undone and redone together.
/// </summary>
public class BarLine
{
    public TeamEntry[] histories;

    public BarLine(int count)
    {
        histories = new TeamEntry[count];
    }
}
