/*
 * Tracks which rail button is lit. Centre-rail buttons are addressed by their array position, and
 * the left and right rail buttons by the fixed indices 100 and 101. Button, On and OffAt map an
 * index to one of these buttons and do nothing for unknown indices. Turning a side button on or
 * off also shows or hides the both-side distance display in editUI. ModeRail and ModeFree read the
 * buttons' on-state to report the current mode.
 */
using System.Linq;
using UnityEngine;

public class FieldModeCtrl : MonoBehaviour
{
    [SerializeField] public EditUI editUI;

    [SerializeField] public RailButton leftButton;      // 左レールのボタン
    [SerializeField] public RailButton rightButton;     // 右同上

    [SerializeField] public RailButton[] buttons;       // 中央レールのボタン

    /// <summary>
    /// Must run before the index-based lookups, so each button stores the index that ModeRail later
    /// returns.
    /// </summary>
    private void Start()
    {
        for (int number = 0; number < buttons.Length; number++)
        {
            buttons[number].SetIndex(number);
        }
        leftButton.SetIndex(100);
        rightButton.SetIndex(101);
    }

    public RailButton Button(int index)
    {
        // 100 and 101 are checked before the array range, so they always reach the side buttons.
        if (index == 100)
        {
            return leftButton;
        }
        else if (index == 101)
        {
            return rightButton;
        }
        else if (0 <= index && index < buttons.Length)
        {
            return buttons[index];
        }
        else
        {
            // Any other index, for example -1, gives null.
            return null;
        }
    }

    /// <summary>
    /// 全てのボタンの表示をオフに
    /// </summary>
    public void OffAllButtons()
    {
        foreach (var b in buttons.Where(b => b.isOn))
        {
            b.Off();
        }
        if (leftButton.isOn) { leftButton.Off(); }
        if (rightButton.isOn) { rightButton.Off(); }
        editUI.ActivateBothSideDistance(false);
    }

    public void On(int index)
    {
        if (index == 100)
        {
            leftButton.On();
            editUI.ActivateBothSideDistance(true);
        }
        else if (index == 101)
        {
            rightButton.On();
            editUI.ActivateBothSideDistance(true);
        }
        else if (0 <= index && index < buttons.Length)
        {
            buttons[index].On();
        }
    }

    public void OffAt(int index)
    {
        if (index == 100)
        {
            leftButton.Off();
            editUI.ActivateBothSideDistance(false);
        }
        else if (index == 101)
        {
            rightButton.Off();
            editUI.ActivateBothSideDistance(false);
        }
        else if (0 <= index && index < buttons.Length)
        {
            buttons[index].Off();
        }
    }

    /// <summary>
    /// 現在のモードがいわゆるライン補助かどうか
    /// </summary>
    /// <returns>Railのボタンがオンならそのインデックスを、されていなければ-1</returns>
    public int ModeRail()
    {
        // Returns the first lit centre button in array order; a lit side button still gives -1.
        return buttons.Any(b => b.isOn) ? buttons.First(b => b.isOn).index : -1;
    }

    /// <summary>
    /// 現在のモードがいわゆるフリーモードかどうか
    /// </summary>
    /// <returns>フリーモードならtrue</returns>
    public bool ModeFree()
    {
        // True only when no centre or side button is on.
        return buttons.All(b => !b.isOn) && !leftButton.isOn && !rightButton.isOn;
    }
}
