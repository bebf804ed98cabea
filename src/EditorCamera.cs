/*
 * Moves the level editor's camera in response to the scroll wheel, keys and the cursor touching a
 * screen edge, and steers it during preview playback. In edit mode, the wheel with a modifier pans
 * a single axis, scaled by static per-axis rates. The page and zoom methods instead step a fixed
 * distance times Field.GetAddValue. All targets are clamped to constant bounds and reached through
 * a DOTween move, with moveTween and isMoving shared by every mover. In preview, the wheel only
 * queues pan or zoom offsets, and PreviewCameraPosition drains them while setting z.
 */
using UnityEngine;
using DG.Tweening;
using TMPro;
using UnityEngine.UI;

public class EditorCamera : MonoBehaviour
{
    [SerializeField] private Camera camera;
    [SerializeField] private Field field;
    [SerializeField] private Target target;
    [SerializeField] private SimplePreview spreview;
    public Slider xSensitivitySlider;
    public Slider ySensitivitySlider;
    public Slider zSensitivitySlider;
    [SerializeField] TextMeshProUGUI xSSliderValue;
    [SerializeField] TextMeshProUGUI ySSliderValue;
    [SerializeField] TextMeshProUGUI zSSliderValue;

    /// <summary>
    /// Static, so the rates are shared by every instance. They multiply the wheel step per axis and
    /// are set only by the Update*Sensitivity methods.
    /// </summary>
    public static float xRate = 1;
    public static float yRate = 1;
    public static float zRate = 1;
    float speedX = KANGEKI.EDIT_CAMERA_SPEED_X;
    float speedY = KANGEKI.EDIT_CAMERA_SPEED_Y;
    float speedZ = KANGEKI.EDIT_CAMERA_SPEED_Z;
    private float wheelDelta;
    /// <summary>
    /// Remaining preview pan distance, whose sign gives the direction. PreviewCameraPosition drains
    /// it toward zero, and while it is nonzero new pan requests are ignored.
    /// </summary>
    private float previewPanOffset = 0;
    private float previewZoomOffset = 0;

    /// <summary>
    /// CursorOutControl checks this flag and skips edge paging while a move is still running.
    /// </summary>
    public bool isMoving = false;
    bool middleButtonHeld = false;
    bool isDragging = false;
    bool extraFlag = false;
    Tweener moveTween;

    void Start()
    {
        // Loads the saved per-axis sensitivities into the sliders, which also sets the rates.
        SetSensitivitySliders(UserdataCtrl.playerProp.EditOptions.CameraSensitivityX, UserdataCtrl.playerProp.EditOptions.CameraSensitivityY, UserdataCtrl.playerProp.EditOptions.CameraSensitivityZ);
    }

    public void CameraControl()
    {
        // スクロール
        wheelDelta = Input.GetAxis("Mouse ScrollWheel");
        // During preview, Shift plus wheel-up pans left and Ctrl plus wheel-up zooms out. The
        // plain wheel skips 4 beats, forward on wheel-up.
        if(SimplePreview.playing)
        {
            if(wheelDelta != 0)
            {
                if (Field.GetKeyShift())
                {
                    if (wheelDelta > 0) PreviewPageLeft();
                    else PreviewPageRight();
                }
                else if (Field.GetKeyControl())
                {
                    if (wheelDelta > 0) PreviewZoomOut();
                    else PreviewZoomIn();
                }
                else
                {
                    spreview.SkipBeat(wheelDelta > 0 ? 4 : -4);
                }
            }
        }
        else
        {
            Vector3 pos1 = transform.position;
            Vector3 pos2 = transform.position;

            // Only one action runs per call, chosen in the order Alt, Shift, Ctrl. For example, a
            // wheel delta of 0.1 with zRate 1 moves z by 0.1 times speedZ.
            if (Field.GetKeyAlt()) target.RotateLine(wheelDelta * 10);
            else if (Field.GetKeyShift()) pos2.x = ClampX(pos2.x + wheelDelta * speedX * xRate);
            else if (Field.GetKeyControl()) pos2.y = ClampY(pos2.y + wheelDelta * speedY * yRate);
            else pos2.z = ClampZ(pos2.z + wheelDelta * speedZ * zRate);
            // A tween starts only if the clamped target differs, so a zero delta or a push against
            // a bound starts nothing.
            if (pos1 != pos2) WheelCameraPosition(pos2);

            // リセット、回転
            if (Input.GetKeyDown(KeyCode.O))
            {
                if (Input.GetKey(KeyCode.L)) target.ResetLine();
                else target.RotateLine(15);
            }
            if (Input.GetKeyDown(KeyCode.L))
            {
                if (Input.GetKey(KeyCode.O)) target.ResetLine();
                else target.RotateLine(-15);
            }

            Input.GetMouseButtonDown(2);
        }
    }
    public void CursorOutControl()
    {
        // Arrow keys take priority over edge paging. The horizontal and vertical edges are checked
        // separately, so at a corner two pages fire. The second call completes the first tween, so
        // x snaps before the next move tweens.
        if (Input.GetKeyDown(KeyCode.UpArrow)) PageUp();
        else if (Input.GetKeyDown(KeyCode.DownArrow)) PageDown();
        else if (Input.GetKeyDown(KeyCode.LeftArrow)) PageLeft();
        else if (Input.GetKeyDown(KeyCode.RightArrow)) PageRight();
        else if(!isMoving)
        {
            if (Input.mousePosition.x <= 1) PageLeft();
            else if (Input.mousePosition.x >= Screen.width - 1) PageRight();

            if (Input.mousePosition.y <= 1) PageDown();
            else if (Input.mousePosition.y >= Screen.height - 1) PageUp();
        }
    }

    public void ZoomIn()
    {
        // Completing the running tween snaps to its target, so steps stack. With GetAddValue at 1,
        // two quick PageUp calls move z by 384 in total.
        if (isMoving) moveTween.Complete();
        Vector3 txyz = transform.position;
        // Zoom changes height: zooming in lowers y by 25 times the add value.
        txyz.y = ClampY(txyz.y - 25 * Field.GetAddValue());
        SetCameraPosition(txyz);
        field.PlaySE(Field.SoundEffect.Button);
    }
    public void ZoomOut()
    {
        if (isMoving) moveTween.Complete();
        Vector3 txyz = transform.position;
        txyz.y = ClampY(txyz.y + 25 * Field.GetAddValue());
        SetCameraPosition(txyz);
        field.PlaySE(Field.SoundEffect.Button);
    }
    public void PageUp()
    {
        if (isMoving) moveTween.Complete();
        Vector3 txyz = transform.position;
        // Vertical paging moves along z by 192 times the add value, while horizontal paging moves
        // x by 20.
        txyz.z = ClampZ(txyz.z + 192 * Field.GetAddValue());
        SetCameraPosition(txyz);
        field.PlaySE(Field.SoundEffect.Button);
    }
    public void PageDown()
    {
        if (isMoving) moveTween.Complete();
        Vector3 txyz = transform.position;
        txyz.z = ClampZ(txyz.z - 192 * Field.GetAddValue());
        SetCameraPosition(txyz);
        field.PlaySE(Field.SoundEffect.Button);
    }
    public void PageLeft()
    {
        if (isMoving) moveTween.Complete();
        Vector3 txyz = transform.position;
        txyz.x = ClampX(txyz.x - 20 * Field.GetAddValue());
        SetCameraPosition(txyz);
        field.PlaySE(Field.SoundEffect.Button);
    }
    public void PageRight()
    {
        if (isMoving) moveTween.Complete();
        Vector3 txyz = transform.position;
        txyz.x = ClampX(txyz.x + 20 * Field.GetAddValue());
        SetCameraPosition(txyz);
        field.PlaySE(Field.SoundEffect.Button);
    }
    public float GetCameraPositionZ()
    {
        return transform.localPosition.z;
    }
    public void SetCameraPositionZ(float z)
    {
        Vector3 txyz = transform.localPosition;
        txyz.z = z;
        transform.localPosition = txyz;
    }
    /// <summary>
    /// Each call moves x and y by 6 toward clearing the offsets, so a queued 24 takes 4 calls. For
    /// example, a pan offset of 24 lowers x by 6 each time. The offsets shrink even when clamping
    /// stops the motion, and z is set directly with no tween.
    /// </summary>
    public void PreviewCameraPosition(float z)
    {
        Vector3 txyz = transform.localPosition;
        float dx = 0;
        float dy = 0;

        if (previewPanOffset > 0)
        {
            dx = -6;
            previewPanOffset += dx;
        }
        else if (previewPanOffset < 0)
        {
            dx = 6;
            previewPanOffset += dx;
        }

        if (previewZoomOffset > 0)
        {
            dy = -6;
            previewZoomOffset += dy;
        }
        else if (previewZoomOffset < 0)
        {
            dy = 6;
            previewZoomOffset += dy;
        }

        txyz.x = ClampX(txyz.x + dx);
        txyz.y = ClampY(txyz.y + dy);
        txyz.z = z;
        transform.localPosition = txyz;
    }
    public void PreviewPageLeft()
    {
        // Ignored while an earlier pan is still draining. The same rule applies to the other
        // preview requests.
        if (previewPanOffset != 0) return;
        previewPanOffset = 24;
    }
    public void PreviewPageRight()
    {
        if (previewPanOffset != 0) return;
        previewPanOffset = -24;
    }
    public void PreviewZoomIn()
    {
        if (previewZoomOffset != 0) return;
        previewZoomOffset = 24;
    }
    public void PreviewZoomOut()
    {
        if (previewZoomOffset != 0) return;
        previewZoomOffset = -24;
    }
    public void NormalizePosition()
    {
        Vector3 txyz = transform.localPosition;
        // Floors z, so 191.7 becomes 191.
        txyz.z = Mathf.Floor(txyz.z);
        transform.localPosition = txyz;
    }
    /// <summary>
    /// isMoving is set at once and cleared when the 0.3 s tween completes.
    /// </summary>
    public void SetCameraPosition(Vector3 pos)
    {
        if (isMoving) moveTween.Complete();
        isMoving = true;
        moveTween = transform.DOMove(pos, 0.3f).OnComplete(() => { isMoving = false; });
        field.PlaySE(Field.SoundEffect.Button);
    }
    public void WheelCameraPosition(Vector3 pos)
    {
        if (isMoving) moveTween.Complete();
        // This short 0.06 s wheel tween sets isMoving only when it starts, and plays no sound.
        moveTween = transform.DOMove(pos, 0.06f).OnStart(() => { isMoving = true; }).OnComplete(() => { isMoving = false; });
    }
    float ClampX(float value)
    {
        return Mathf.Clamp(value, KANGEKI.EDIT_CAMERA_MIN_X, KANGEKI.EDIT_CAMERA_MAX_X);
    }
    float ClampY(float value)
    {
        return Mathf.Clamp(value, KANGEKI.EDIT_CAMERA_MIN_Y, KANGEKI.EDIT_CAMERA_MAX_Y);
    }
    float ClampZ(float value)
    {
        // z ranges from 0 to the field length.
        return Mathf.Clamp(value, 0, Field.MAX_FIELD_Z);
    }
    public Vector3 GetCameraPosition()
    {
        return transform.localPosition;
    }
    /// <summary>
    /// Places the camera instantly, without a tween and without touching isMoving.
    /// </summary>
    public void InitCameraPosition(Vector3 pos)
    {
        transform.position = pos;
    }

    public void DefaultBackground()
    {
        camera.backgroundColor = KANGEKI.COLOR_EDITORCAMERA_BASE;
    }
    public void PreviewBackground()
    {
        camera.backgroundColor = KANGEKI.COLOR_EDITORCAMERA_PREVIEW;
    }

    public void UpdateXSensitivity()
    {
        // The rate is the slider value divided by 100, so 150 gives 1.5. The label shows the value
        // times 10, floored, with a percent sign.
        xRate = xSensitivitySlider.value * 1 / 100;
        xSSliderValue.text = Mathf.FloorToInt(xSensitivitySlider.value * 10).ToString("0") + "%";
    }
    public void UpdateYSensitivity()
    {
        yRate = ySensitivitySlider.value * 1 / 100;
        ySSliderValue.text = Mathf.FloorToInt(ySensitivitySlider.value * 10).ToString("0") + "%";
    }
    public void UpdateZSensitivity()
    {
        zRate = zSensitivitySlider.value * 1 / 100;
        zSSliderValue.text = Mathf.FloorToInt(zSensitivitySlider.value * 10).ToString("0") + "%";
    }
    /// <summary>
    /// The update methods are called directly, so the rates and labels follow the given values.
    /// </summary>
    public void SetSensitivitySliders(int x, int y, int z)
    {
        xSensitivitySlider.value = Mathf.FloorToInt(x);
        ySensitivitySlider.value = Mathf.FloorToInt(y);
        zSensitivitySlider.value = Mathf.FloorToInt(z);

        UpdateXSensitivity();
        UpdateYSensitivity();
        UpdateZSensitivity();
    }
}
