/// <summary>
/// Bundles an effect's actor with its level, delay and loop flag, all defaulted except the actor.
/// </summary>
public class EffectParams
{
    public EditCommand Actor;
    public int Level;
    public float Delay;
    public bool Loop;

    public EffectParams(EditCommand actor, int level = 0, float delay = 0f, bool loop = false)
    {
        Actor = actor;
        Level = level;
        Delay = delay;
        Loop = loop;
    }
}
