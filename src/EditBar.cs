/*
 * Places a bar marker at the position Field.GetPosition gives for z and labels it with its index.
 * It also shows grid lines every 48 units up to its length. Preset lines are switched on or off,
 * and lines from 192 onward are made from a prefab and rebuilt on each InitLines call.
 */
using System.Collections.Generic;
using UnityEngine;

public class EditBar : MonoBehaviour
{
    [SerializeField]
    private TextMesh indexText;
    [SerializeField]
    private GameObject[] baseLines;
    public int index;
    public int z;
    public int length;
    public List<GameObject> extraLines;

    public void Init(int index, int z, int length)
    {
        this.index = index;
        this.z = z;
        this.length = length; indexText.text = index.ToString("0");
        transform.localPosition = Field.GetPosition(z);
        extraLines = new List<GameObject>();
    }

    public void ReSetPosition(int add)
    {
        z += add;
        transform.localPosition = Field.GetPosition(z);
    }

    public void InitLines(GameObject prefab)
    {
        // Each preset line stands at the next multiple of 48 and is shown only while below length;
        // with four preset lines and length 192, the first three show.
        int x = 48;
        foreach(GameObject obj in baseLines)
        {
            if (x < length)
            {
                obj.SetActive(true);
            }
            else
            {
                obj.SetActive(false);
            }
            x += 48;
        }
        foreach(GameObject obj in extraLines)
        {
            // Unity's object truth test skips entries that were already destroyed elsewhere.
            if (obj)
            {
                Destroy(obj);
            }
        }
        extraLines.Clear();
        // Extra lines start at 192: length 288 gives ceil(96/48) = 2 lines at 192 and 240, while
        // length 192 or less gives none.
        int amount = Mathf.CeilToInt((length-192)/48f);
        for(int i = 0; i <  amount; i++)
        {
            GameObject obj = Instantiate(prefab);
            obj.transform.parent = transform;
            obj.transform.localPosition = Field.GetPosition(i*48+192);
            extraLines.Add(obj);
        }
    }

    /// <summary>
    /// Destroying the bar object also removes its child lines, extra ones included.
    /// </summary>
    public void DestroyLines()
    {
        Destroy(gameObject);
    }
}
