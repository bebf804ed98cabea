/// <summary>
/// Names eighteen note kinds with fixed, contiguous integer codes 0 through 17; explicit values
/// keep each code unchanged if members are reordered.
/// </summary>
public enum NoteType
{
    Left = 0,
    LRed = 1,
    LGreen = 2,
    LBlue = 3,
    RRed = 4,
    RGreen = 5,
    RBlue = 6,
    LRed2 = 7,
    LGreen2 = 8,
    LBlue2 = 9,
    RRed2 = 10,
    RGreen2 = 11,
    RBlue2 = 12,
    Right = 13,
    Pudding = 14,
    Flick = 15,
    Bullet = 16,
    Art = 17,
}
