/// <summary>
/// Exposes a float multiplier that implementers let callers both read and set.
/// </summary>
public interface IMultiplierSource
{
    float Multiplier { get; set; }
}
