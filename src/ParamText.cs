using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;

/// <summary>
/// The parameter lines of the editor: what is selected on the field, among the items and among
/// the lasers.
/// </summary>
public class ParamText : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI fieldText;
    [SerializeField] private TextMeshProUGUI itemText;
    [SerializeField] private TextMeshProUGUI laserText;

    public void UpdateFieldParamText()
    {
        fieldText.text = Describe(Field.editObjects.Where(o => o.IsSelected && (o is Edit.Point || o is Edit.Note)));
    }

    public void UpdateItemParamText()
    {
        itemText.text = Describe(Field.editObjects.OfType<Edit.Item>().Where(o => o.IsSelected));
    }

    public void UpdateLaserParamText()
    {
        laserText.text = Describe(Field.editObjects.OfType<Edit.Laser>().Where(o => o.IsSelected));
    }

    /// <summary>The count of the selection and the position of its first object.</summary>
    private static string Describe(IEnumerable<EditObject> selected)
    {
        List<EditObject> list = selected.ToList();
        if (list.Count == 0)
        {
            return "";
        }
        return $"{list.Count} selected  Z {list[0].z}  X {list[0].x}";
    }
}
