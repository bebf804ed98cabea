/*
 * Turns keyboard shortcuts in the chart editor into the same actions as its buttons, and drives
 * the editor camera from the keyboard each frame. Update picks one path per frame by priority: a
 * screen lock or an open console blocks all input, and text entry allows only Escape. A running
 * simple preview takes only playback keys and the camera. In any mode other than file mode, the
 * header shortcuts and camera run first, then one handler for the current field, direction or item
 * mode. Each path reads shared static flags (ScreenLock, ConsoleCtrl, SimplePreview,
 * EditUI.railPage) and the editUI instance. Most shortcuts act by invoking a button's onClick, so
 * they reuse the button handlers.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class EditSC : MonoBehaviour
{
    [SerializeField] Field field;
    [SerializeField] EditUI editUI;
    [SerializeField] EditorCamera editCamera;
    /// <summary>
    /// Buttons are assigned in the Inspector. onClick.Invoke runs their listeners directly, without
    /// the interactable check a pointer click would go through. The rail mode buttons form two
    /// pages of twelve: page 1 uses modes 0–11 and page 2 uses 12–23.
    /// </summary>
    [SerializeField] Button btnHumbarger, btnUndo, btnRedo, btnFieldGard, btnInvisible
                    , btnLeft, btnRight, btnRailMode0, btnRailMode1, btnRailMode2, btnRailMode3, btnRailMode4, btnRailMode5, btnRailMode6, btnRailMode7, btnRailMode8
                    , btnRailMode9, btnRailMode10, btnRailMode11, btnRailMode12, btnRailMode13, btnRailMode14, btnRailMode15, btnRailMode16, btnRailMode17, btnRailMode18
                    , btnRailMode19, btnRailMode20, btnRailMode21, btnRailMode22, btnRailMode23
                    , btn3Rail, btnBothSide
                    , btnArtMode0, btnArtMode1, btnArtMode2, btnArtMode3, btnArtMode4, btnArtMode5, btnArtMode6, btnArtMode7, btnArtMode8
                    , btnPudding, btnFlick, btnDonut, btnCrepe, btnCastella, btnLaser
                    , btnItemEX, btnItemIgnoreBPM, btnItemIgnoreSSpeed
                    , btnSPreviewStart, btnSPreviewStop, btnSPreviewPause, btnSPreviewRestart
                    , btnTestPlay
                    , btnShortcut, btnShortcutClose;

    /// <summary>
    /// The if/else chain is a priority order, so at most one branch handles input in a frame; an
    /// earlier state silences every later one.
    /// </summary>
    void Update()
    {
        // A screen lock returns before anything else, so even the camera stays still.
        if (ScreenLock.locking)
        {
            return;
        }

        // An open console blocks every key, Escape included, before the text-input check is
        // reached.
        if (ConsoleCtrl.AnyOpen())
        {
            return;
        }
        else if (editUI.inputing)
        {
            // While a text field is being edited, only Escape works; it opens the btnHumbarger
            // menu. Letter keys are ignored here, so typed text never triggers shortcuts.
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                btnHumbarger.onClick.Invoke();
            }
        }
        else if (SimplePreview.playing)
        {
            // F5 also starts the preview in HeaderChanges. This branch comes first while the
            // preview plays, so F5 works as a start/stop toggle.
            if (Input.GetKeyDown(KeyCode.Escape)
               || Input.GetKeyDown(KeyCode.F5)
               )
            {
                btnSPreviewStop.onClick.Invoke();
            }
            else if (Input.GetKeyDown(KeyCode.Space))
            {
                // Space flips between pause and restart based on SimplePreview.pausing, so one key
                // both pauses and resumes.
                if (SimplePreview.pausing)
                {
                    btnSPreviewRestart.onClick.Invoke();
                }
                else
                {
                    btnSPreviewPause.onClick.Invoke();
                }
            }
            else if (Field.PointerNotOnGUI())
            {
                // The camera moves only when the pointer is off the GUI, so scrolling or dragging
                // over panels does not move the view.
                editCamera.CameraControl();
            }
        }
        else if (!editUI.ModeFile())
        {
            // No shortcut or camera control runs in file mode. The header keys run in every other
            // mode. Their key and modifier pairs never overlap with the mode handlers' keys, so
            // one press fires one action.
            HeaderChanges();

            if (Field.PointerNotOnGUI())
            {
                editCamera.CameraControl();
            }

            // Exactly one mode handler runs, chosen after HeaderChanges. A mode change made by a
            // header key is therefore seen in the same frame.
            if (editUI.ModeField())
            {
                FieldChanges();
            }
            else if (editUI.ModeDerection())
            {
                ArtChanges();
            }
            else if (editUI.ModeItem())
            {
                ItemChanges();
            }
        }
    }


    /// <summary>
    /// Keys are grouped by modifier state: none held, Control only, Shift only, and Control with
    /// Shift. Combinations with Alt other than the last group do nothing.
    /// </summary>
    void HeaderChanges()
    {
        if (!Field.GetKeyControl() && !Field.GetKeyAlt() && !Field.GetKeyShift())
        {
            if (Input.GetKeyDown(KeyCode.Space))
            {
                // In direction mode only editUI toggles. Field mode also mirrors the toggle into
                // the field, and item mode is told through OnChangeItemEditMode.
                editUI.ToggleInsert();

                if (editUI.ModeField())
                {
                    field.ModeToggleInsert();
                }
                else if (editUI.ModeItem())
                {
                    editUI.OnChangeItemEditMode();
                }
            }
            else if (Input.GetKeyDown(KeyCode.Escape))
            {
                btnHumbarger.onClick.Invoke();
            }
            else if (Input.GetKeyDown(KeyCode.F1))
            {
                // F1–F4 pass indexes 0–3 to OnClickStar, so F3 passes 2.
                editUI.OnClickStar(0);
            }
            else if (Input.GetKeyDown(KeyCode.F2))
            {
                editUI.OnClickStar(1);
            }
            else if (Input.GetKeyDown(KeyCode.F3))
            {
                editUI.OnClickStar(2);
            }
            else if (Input.GetKeyDown(KeyCode.F4))
            {
                editUI.OnClickStar(3);
            }
            else if (Input.GetKeyDown(KeyCode.F5))
            {
                btnSPreviewStart.onClick.Invoke();
            }
            else if (Input.GetKeyDown(KeyCode.F6))
            {
                btnTestPlay.onClick.Invoke();
            }
            else if (Input.GetKeyDown(KeyCode.Alpha1))
            {
                // Unshifted 1–3 set grid Z to 1, 2 or 3. Shift+1 and Shift+2 set grid X; there is
                // no Shift+3 case.
                editUI.ChangeGridZ(1);
            }
            else if (Input.GetKeyDown(KeyCode.Alpha2))
            {
                editUI.ChangeGridZ(2);
            }
            else if (Input.GetKeyDown(KeyCode.Alpha3))
            {
                editUI.ChangeGridZ(3);
            }
            else if (Input.GetKeyDown(KeyCode.F12))
            {
                // F12 opens or closes the shortcut panel depending on ConsoleCtrl.shotrcutOpen, so
                // the same key both shows and hides it.
                if (ConsoleCtrl.shotrcutOpen)
                {
                    btnShortcutClose.onClick.Invoke();
                }
                else
                {
                    btnShortcut.onClick.Invoke();
                }
            }
        }
        else if (Field.GetKeyOnlyControl())
        {
            // Ctrl+Z undoes and Ctrl+Y redoes. Ctrl+Shift+Z below is a second way to redo.
            if (Input.GetKeyDown(KeyCode.Z))
            {
                btnUndo.onClick.Invoke();
            }
            else if (Input.GetKeyDown(KeyCode.Y))
            {
                btnRedo.onClick.Invoke();
            }
            else if (Input.GetKeyDown(KeyCode.S))
            {
                // Saving calls the field directly rather than going through a button.
                field.QuickSaveKngk();
            }
        }
        else if (Field.GetKeyOnlyShift())
        {
            if (Input.GetKeyDown(KeyCode.Alpha1))
            {
                editUI.ChangeGridX(1);
            }
            else if (Input.GetKeyDown(KeyCode.Alpha2))
            {
                editUI.ChangeGridX(2);
            }
        }
        else if (Field.GetKeyControl() && Field.GetKeyShift())
        {
            // This branch needs both Control and Shift but does not check Alt, so Ctrl+Alt+Shift+Z
            // also redoes.
            if (Input.GetKeyDown(KeyCode.Z))
            {
                btnRedo.onClick.Invoke();
            }
        }
    }

    /// <summary>
    /// Two layers: unmodified keys and Shift-only keys. Together they cover all twelve rail modes
    /// on the current page from six letters.
    /// </summary>
    void FieldChanges()
    {
        if (!Field.GetKeyControl() && !Field.GetKeyAlt() && !Field.GetKeyShift())
        {
            // Tab swaps only between point and note mode. In any other sub-mode it does nothing.
            if (Input.GetKeyDown(KeyCode.Tab))
            {
                if (editUI.ModePoint())
                {
                    editUI.SetModeNote();
                }
                else if (editUI.ModeNote())
                {
                    editUI.SetModePoint();
                }
            }
            else if (Input.GetKeyDown(KeyCode.Q))
            {
                btnLeft.onClick.Invoke();
            }
            else if (Input.GetKeyDown(KeyCode.W))
            {
                btnRight.onClick.Invoke();
            }
            else if (Input.GetKeyDown(KeyCode.A))
            {
                // Only railPage 1 picks the first-page button; any other value picks the second
                // page. For example, S gives mode 1 on page 1 and 13 otherwise, and Shift+S gives
                // 7 or 19.
                if (EditUI.railPage == 1)
                {
                    btnRailMode0.onClick.Invoke();
                }
                else
                {
                    btnRailMode12.onClick.Invoke();
                }
            }
            else if (Input.GetKeyDown(KeyCode.S))
            {
                if (EditUI.railPage == 1)
                {
                    btnRailMode1.onClick.Invoke();
                }
                else
                {
                    btnRailMode13.onClick.Invoke();
                }
            }
            else if (Input.GetKeyDown(KeyCode.D))
            {
                if (EditUI.railPage == 1)
                {
                    btnRailMode2.onClick.Invoke();
                }
                else
                {
                    btnRailMode14.onClick.Invoke();
                }
            }
            else if (Input.GetKeyDown(KeyCode.Z))
            {
                if (EditUI.railPage == 1)
                {
                    btnRailMode3.onClick.Invoke();
                }
                else
                {
                    btnRailMode15.onClick.Invoke();
                }
            }
            else if (Input.GetKeyDown(KeyCode.X))
            {
                if (EditUI.railPage == 1)
                {
                    btnRailMode4.onClick.Invoke();
                }
                else
                {
                    btnRailMode16.onClick.Invoke();
                }
            }
            else if (Input.GetKeyDown(KeyCode.C))
            {
                if (EditUI.railPage == 1)
                {
                    btnRailMode5.onClick.Invoke();
                }
                else
                {
                    btnRailMode17.onClick.Invoke();
                }
            }
            else if (Input.GetKeyDown(KeyCode.E))
            {
                // E presses the field-guard button and F the invisible button; both keys act
                // without a page check.
                btnFieldGard.onClick.Invoke();
            }
            else if (Input.GetKeyDown(KeyCode.F))
            {
                btnInvisible.onClick.Invoke();
            }
            else if (Input.GetKeyDown(KeyCode.V))
            {
                // Comparing the two switches decides whether the both-side button must also be
                // pressed, so one V press always leaves 3-rail and both-side matching.
                if (editUI.switch3Rails.isOn == editUI.switchBothSide.isOn)
                {
                    btnBothSide.onClick.Invoke();
                }
                // Pressing V always toggles the 3-rail switch; when both switches were in the same
                // state, both-side is flipped with it, so V turns the two on and off together.
                btn3Rail.onClick.Invoke();
            }
        }
        else if (!Field.GetKeyControl() && !Field.GetKeyAlt() && Field.GetKeyShift())
        {
            // Shift+Tab switches railPage. The letter keys read it each press, so the next A, S,
            // D, Z, X or C picks from the other page.
            if (Input.GetKeyDown(KeyCode.Tab))
            {
                editUI.ToggleRailPage();
            }
            else if (Input.GetKeyDown(KeyCode.A))
            {
                if (EditUI.railPage == 1)
                {
                    btnRailMode6.onClick.Invoke();
                }
                else
                {
                    btnRailMode18.onClick.Invoke();
                }
            }
            else if (Input.GetKeyDown(KeyCode.S))
            {
                if (EditUI.railPage == 1)
                {
                    btnRailMode7.onClick.Invoke();
                }
                else
                {
                    btnRailMode19.onClick.Invoke();
                }
            }
            else if (Input.GetKeyDown(KeyCode.D))
            {
                if (EditUI.railPage == 1)
                {
                    btnRailMode8.onClick.Invoke();
                }
                else
                {
                    btnRailMode20.onClick.Invoke();
                }
            }
            else if (Input.GetKeyDown(KeyCode.Z))
            {
                if (EditUI.railPage == 1)
                {
                    btnRailMode9.onClick.Invoke();
                }
                else
                {
                    btnRailMode21.onClick.Invoke();
                }
            }
            else if (Input.GetKeyDown(KeyCode.X))
            {
                if (EditUI.railPage == 1)
                {
                    btnRailMode10.onClick.Invoke();
                }
                else
                {
                    btnRailMode22.onClick.Invoke();
                }
            }
            else if (Input.GetKeyDown(KeyCode.C))
            {
                if (EditUI.railPage == 1)
                {
                    btnRailMode11.onClick.Invoke();
                }
                else
                {
                    btnRailMode23.onClick.Invoke();
                }
            }
        }

    }

    /// <summary>
    /// The inputing check keeps letter keys from choosing a direction mode while text is being
    /// entered.
    /// </summary>
    void ArtChanges()
    {
        if (!Field.GetKeyControl() && !Field.GetKeyAlt() && !Field.GetKeyShift() && !editUI.inputing)
        {
            // The keys form a 3×3 block read row by row: QWE are 0–2, ASD 3–5 and ZXC 6–8. For
            // example, D picks mode 5.
            if (Input.GetKeyDown(KeyCode.Q))
            {
                btnArtMode0.onClick.Invoke();
            }
            else if (Input.GetKeyDown(KeyCode.W))
            {
                btnArtMode1.onClick.Invoke();
            }
            else if (Input.GetKeyDown(KeyCode.E))
            {
                btnArtMode2.onClick.Invoke();
            }
            else if (Input.GetKeyDown(KeyCode.A))
            {
                btnArtMode3.onClick.Invoke();
            }
            else if (Input.GetKeyDown(KeyCode.S))
            {
                btnArtMode4.onClick.Invoke();
            }
            else if (Input.GetKeyDown(KeyCode.D))
            {
                btnArtMode5.onClick.Invoke();
            }
            else if (Input.GetKeyDown(KeyCode.Z))
            {
                btnArtMode6.onClick.Invoke();
            }
            else if (Input.GetKeyDown(KeyCode.X))
            {
                btnArtMode7.onClick.Invoke();
            }
            else if (Input.GetKeyDown(KeyCode.C))
            {
                btnArtMode8.onClick.Invoke();
            }
        }
    }
    void ItemChanges()
    {
        // The whole handler is skipped while a console parameter is being edited, so typing a
        // value does not switch the selected item.
        if (!ConsoleCtrl.ParamEditing())
        {
            if (!Field.GetKeyControl() && !Field.GetKeyAlt() && !Field.GetKeyShift())
            {
                // Q, W, A, S, D and F each select an item button, and E presses the EX item
                // button. Only unmodified presses count.
                if (Input.GetKeyDown(KeyCode.Q))
                {
                    btnPudding.onClick.Invoke();
                }
                else if (Input.GetKeyDown(KeyCode.W))
                {
                    btnFlick.onClick.Invoke();
                }
                else if (Input.GetKeyDown(KeyCode.A))
                {
                    btnDonut.onClick.Invoke();
                }
                else if (Input.GetKeyDown(KeyCode.S))
                {
                    btnCrepe.onClick.Invoke();
                }
                else if (Input.GetKeyDown(KeyCode.D))
                {
                    btnCastella.onClick.Invoke();
                }
                else if (Input.GetKeyDown(KeyCode.F))
                {
                    btnLaser.onClick.Invoke();
                }
                else if (Input.GetKeyDown(KeyCode.E))
                {
                    btnItemEX.onClick.Invoke();
                }
            }
        }
    }

    /// <summary>
    /// Uses the same QWE/ASD/ZXC block as ArtChanges and presses the same direction buttons,
    /// without the inputing check.
    /// </summary>
    void RangeChanges()
    {
        if (!Field.GetKeyControl() && !Field.GetKeyAlt() && !Field.GetKeyShift())
        {
            if (Input.GetKeyDown(KeyCode.Q))
            {
                btnArtMode0.onClick.Invoke();
            }
            else if (Input.GetKeyDown(KeyCode.W))
            {
                btnArtMode1.onClick.Invoke();
            }
            else if (Input.GetKeyDown(KeyCode.E))
            {
                btnArtMode2.onClick.Invoke();
            }
            else if (Input.GetKeyDown(KeyCode.A))
            {
                btnArtMode3.onClick.Invoke();
            }
            else if (Input.GetKeyDown(KeyCode.S))
            {
                btnArtMode4.onClick.Invoke();
            }
            else if (Input.GetKeyDown(KeyCode.D))
            {
                btnArtMode5.onClick.Invoke();
            }
            else if (Input.GetKeyDown(KeyCode.Z))
            {
                btnArtMode6.onClick.Invoke();
            }
            else if (Input.GetKeyDown(KeyCode.X))
            {
                btnArtMode7.onClick.Invoke();
            }
            else if (Input.GetKeyDown(KeyCode.C))
            {
                btnArtMode8.onClick.Invoke();
            }
        }
    }
}
