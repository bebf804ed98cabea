using UnityEngine;

/// <summary>
/// Manages the loading and random selection of textures for jackets, profiles, rivals, and cards.
/// </summary>
public class SampleManager : MonoBehaviour
{
    [SerializeField] public Texture[] jackets;
    [SerializeField] public Texture[] profiles;
    [SerializeField] public Texture[] rivals;
    [SerializeField] public Texture[] cards;

    /// <summary>
    /// Returns a random texture from the jackets array.
    /// </summary>
    public Texture GetJacket()
    {
        // Random.Range with int arguments excludes the maximum, so the index stays within
        // 0..Length-1. An empty array makes the range (0, 0), which returns 0 and then throws
        // IndexOutOfRangeException.
        return jackets[Random.Range(0, jackets.Length)];
    }

    /// <summary>
    /// Returns a random texture from the profiles array.
    /// </summary>
    public Texture GetProfile()
    {
        // Same rule as the jackets: the int maximum is exclusive, and an empty array throws.
        return profiles[Random.Range(0, profiles.Length)];
    }

    /// <summary>
    /// Returns a random texture from the rivals array.
    /// </summary>
    public Texture GetRival()
    {
        return rivals[Random.Range(0, rivals.Length)];
    }

    /// <summary>
    /// Returns a random texture from the cards array.
    /// </summary>
    public Texture GetCard()
    {
        return cards[Random.Range(0, cards.Length)];
    }
}
