using UnityEngine;

/// <summary>
/// The editor's cursor. Each frame the pointer is cast from the editor camera onto the field plane and
/// snapped to the grid; z is in ticks (48 a beat) and x in field units. onChange is true only in a
/// frame in which the snapped cell changed.
/// </summary>
public class Target : MonoBehaviour
{
    [SerializeField] Camera eCamera;
    [SerializeField] Transform lines;
    [SerializeField] Transform cursor;
    [SerializeField] GameObject previewNote;

    public static int z;
    public static int x;
    public static int gridZ = 48;
    public static int gridX = 4;
    public static bool onChange;
    public static bool limitX;
    public static Vector3 touchScreenPosition;

    float lineAngle = 0;

    void Update()
    {
        touchScreenPosition = Input.mousePosition;
        Ray ray = eCamera.ScreenPointToRay(touchScreenPosition);
        // A ray parallel to the field never meets it; the cursor then stays where it was.
        if (ray.direction.y == 0)
        {
            onChange = false;
            return;
        }
        float distance = -ray.origin.y / ray.direction.y;
        Vector3 point = ray.origin + ray.direction * distance;

        int newZ = Mathf.RoundToInt(point.z / KANGEKI.EDIT_ZZ / gridZ) * gridZ;
        int newX = Mathf.RoundToInt(point.x / gridX) * gridX;
        if (limitX)
        {
            newX = Mathf.Clamp(newX, Field.MIN_FIELD_X, Field.MAX_FIELD_X);
        }
        onChange = newZ != z || newX != x;
        z = newZ;
        x = newX;
        transform.position = Field.GetPosition(z, x, 0);
    }

    /// <summary>
    /// The guide lines through the cursor; hidden while previewing.
    /// </summary>
    public void ActivateLines(bool b)
    {
        lines.gameObject.SetActive(b);
    }

    /// <summary>
    /// Turns the guide lines about the vertical axis by angle degrees (Alt+wheel, O and L).
    /// </summary>
    public void RotateLine(float angle)
    {
        lineAngle += angle;
        lines.localRotation = Quaternion.Euler(0, lineAngle, 0);
    }

    public void ResetLine()
    {
        lineAngle = 0;
        lines.localRotation = Quaternion.Euler(0, 0, 0);
    }

    public void SetThickness(float thickness)
    {
        cursor.localScale = new Vector3(thickness, 1, thickness);
    }

    /// <summary>
    /// The note that shows where a click in note mode places a note.
    /// </summary>
    public void ActivatePreviewNote(bool b)
    {
        previewNote.SetActive(b);
    }

    public void PositionPreviewNote(Vector3 position)
    {
        previewNote.transform.position = position;
    }
}
