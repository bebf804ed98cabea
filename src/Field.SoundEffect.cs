using UnityEngine;

public partial class Field : MonoBehaviour
{
    #region enum

    /// <summary>
    /// Values count up from Button = 0, so inserting or reordering members shifts the numeric value
    /// of every later member.
    /// </summary>
    public enum SoundEffect
    {
        Button = 0,     // ラインのボタン
        ButtonEX,

        Success,        // OK
        Failed,         // Failed
        Save,           // Save
        Load,           // Load
        Exit,           // Exit
        Open,           // Open
        Close,          // Close
        Gard,           // Gard
        Copy,           // Copy
        Paste,          // Paste
        Value,
        Select,          // Selectモード
        UnSelect,
        Insert,            // Insert
        Insert3,
        Delete,            // Delete
        Delete3,
        Curve,             // Curve
        Curve3,
        Move,              // Move
        Move3,
        Modal,
        Mirror,            // mirror
        Merge,             // merge
        Slice,             // slice
        Switch,
        Star,              // Star
        Undo,
        Redo,
    }
    #endregion

}
