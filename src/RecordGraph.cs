/*
 * Builds three result charts on a Unity canvas from values passed in: stacked judgment columns, a
 * life line and a judge-timing histogram with fast, just and late totals. Bars and line segments
 * are instantiated from prefabs under the given parents and kept in lists, so the matching Erase
 * method can destroy them. The timing graph instead reuses fixed bars and labels, resizing and
 * rewriting them. The bar and line Draw methods append without clearing, so callers run the
 * matching Erase first before redrawing.
 */
using OPS.Obfuscator.Attribute;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

[NotObfuscatedCause("Class: MonoBehaviour obfuscation is deactivated - Obfuscator Free is used.")]
[NotObfuscatedCause("Class: Setting 'Obfuscate not obfuscatable in Unity assemblies' got deactivated!")]
[NotObfuscatedCause("Namespace: Obfuscator Free is used.")]
[NotObfuscatedCause("Namespace: MonoBehaviour obfuscation is deactivated - Obfuscator Free is used.")]
[NotObfuscatedCause("Namespace: Setting 'Obfuscate not obfuscatable in Unity assemblies' got deactivated!")]
public class RecordGraph : MonoBehaviour
{
    // バーチャート
    [SerializeField]
    private Transform barParent;
    [SerializeField]
    private GameObject barBase;
    /// <summary>
    /// Height in parent units for a normalized value of 1, shared by the bar columns and the life
    /// line.
    /// </summary>
    private float Unit = 100f;
    // ライフグラフ
    [SerializeField]
    private Transform lifeChartParent;
    [SerializeField]
    private GameObject puiLine;
    // 判定時間グラフ
    [SerializeField]
    private GameObject[] judgeTimeBars;
    [SerializeField]
    private TextMeshProUGUI vJust;
    [SerializeField]
    private TextMeshProUGUI vFast;
    [SerializeField]
    private TextMeshProUGUI vLate;
    [SerializeField]
    private TextMeshProUGUI pJust;
    [SerializeField]
    private TextMeshProUGUI pFast;
    [SerializeField]
    private TextMeshProUGUI pLate;
    [SerializeField]
    private TextMeshProUGUI vAverage;
    [SerializeField]
    private TextMeshProUGUI[] vJudgeTimeValues;
    /// <summary>
    /// Height of the tallest judge-time bar; every other bar is scaled against it.
    /// </summary>
    private float Unit2 = 250f;

    // 作った図たち
    private List<GameObject> barCharts = new List<GameObject>();
    private List<GameObject> lifeCharts = new List<GameObject>();

    public void EraseMusicbar()
    {
        if (barCharts.Any())
        {
            foreach (GameObject bar in barCharts)
            {
                Destroy(bar);
            }
            barCharts.Clear();
        }
    }

    public void DrawMusicbar(List<ScoreBreakdown> elements)
    {
        // Every segment is divided by the largest Sum() so the tallest column reaches 1 before
        // scaling by Unit; an empty list makes Max throw InvalidOperationException.
        float Max = elements.Max(e => e.Sum());

        int Count = 0;
        foreach (ScoreBreakdown diff in elements)
        {
            // begin and end are running fractions, so each segment starts where the previous one
            // ended: with Max 200, FifthPart 20 and FourthPart 30, Miss covers 0 to 0.1 and Hit
            // 0.1 to 0.25, heights 10 and 15 after CreateBar.
            float begin = 0;
            float end = 0;

            // Segments stack from the bottom in the order Miss, Damage, Hit, Geki, Kangeki,
            // Knockout, and zero parts are skipped so no empty bar is created.
            if (diff.FifthPart > 0)
            {
                end += diff.FifthPart / Max;
                barCharts.Add(CreateBar(Count, begin, end, JudgeType.Miss));
                begin = end;
            }
            if (diff.SixthPart > 0)
            {
                end += diff.SixthPart / Max;
                barCharts.Add(CreateBar(Count, begin, end, JudgeType.Damage));
                begin = end;
            }
            if (diff.FourthPart > 0)
            {
                end += diff.FourthPart / Max;
                barCharts.Add(CreateBar(Count, begin, end, JudgeType.Hit));
                begin = end;
            }
            if (diff.ThirdPart > 0)
            {
                end += diff.ThirdPart / Max;
                barCharts.Add(CreateBar(Count, begin, end, JudgeType.Geki));
                begin = end;
            }
            if (diff.SecondPart > 0)
            {
                end += diff.SecondPart / Max;
                barCharts.Add(CreateBar(Count, begin, end, JudgeType.Kangeki));
                begin = end;
            }
            if (diff.FirstPart > 0)
            {
                end += diff.FirstPart / Max;
                barCharts.Add(CreateBar(Count, begin, end, JudgeType.Knockout));
                begin = end;
            }

            // Column index; CreateBar places column i at x = i * 10, matching its 10-unit width.
            Count++;
        }
    }

    public void EraseLifeChart()
    {
        if (lifeCharts.Any())
        {
            foreach (GameObject line in lifeCharts)
            {
                Destroy(line);
            }
            lifeCharts.Clear();
        }
    }

    public void DrawLifeChart(List<float> values)
    {

        int Count = 0;
        // The first segment starts from a value of 1, since YPos begins at Unit before any value
        // is read.
        float YPos = 1f * Unit;
        float CurrentPos = 0;
        float xAdjust = -500f;
        float yAdjust = -50f;

        foreach (float val in values)
        {
            // ラインオブジェクトを作りたーして
            GameObject newLine = Instantiate(puiLine);
            // 親作りたーして
            newLine.transform.parent = lifeChartParent.transform;

            // アンカーとかなんかいろいろ設定してやりたーして
            RectTransform rt = newLine.GetComponent<RectTransform>();
            // Assigning transform.parent keeps the world position, so local position and scale are
            // reset to place the line's vertices in the parent's space.
            rt.anchoredPosition = Vector2.zero;
            rt.localPosition = Vector3.zero;
            rt.localScale = Vector3.one;

            // 頂点設定してやりたー
            UILine targetLine = newLine.GetComponent<UILine>();
            // Each segment spans 10 units from the previous value to this one: values 0.8 then 0.5
            // give (-500, 50) to (-490, 30), then (-490, 30) to (-480, 0).
            CurrentPos = val * Unit;
            targetLine.SetVert(new Vector2(Count * 10f + xAdjust, YPos + yAdjust),
                new Vector2((Count + 1) * 10f + xAdjust, CurrentPos + yAdjust), 3f);

            // カウンタと
            YPos = CurrentPos;
            Count++;
            // リストに突っ込み
            lifeCharts.Add(newLine);
        }
    }

    /// <summary>
    /// Column i is placed at x = i * 10 with its bottom edge at begin * Unit and height (end -
    /// begin) * Unit.
    /// </summary>
    public GameObject CreateBar(int i, float begin, float end, JudgeType judge)
    {
        GameObject obj = Instantiate(barBase);
        RectTransform rt = obj.GetComponent<RectTransform>();
        obj.transform.parent = barParent;
        rt.localPosition = Vector3.zero;
        rt.localScale = Vector3.one;
        rt.anchoredPosition = new Vector2(i * 10, begin * Unit);
        rt.sizeDelta = new Vector2(10f, (end - begin) * Unit);

        Image img = obj.GetComponent<Image>();
        // Miss and any type not listed fall to the default red colour.
        img.color = (judge) switch
        {
            JudgeType.Damage => KANGEKI.COLOR_HEART,
            JudgeType.Hit => KANGEKI.COLOR_NOTE_CYAN,
            JudgeType.Geki => KANGEKI.COLOR_NOTE_GREEN,
            JudgeType.Kangeki => KANGEKI.COLOR_PRIMARY,
            JudgeType.Knockout => KANGEKI.COLOR_BASE,
            _ => KANGEKI.COLOR_NOTE_RED
        };

        return obj;
    }

    public void EraseJudgeTimeGraph()
    {
        // vJudgeTimeValues is indexed with the same i, so it must be at least as long as
        // judgeTimeBars.
        for (int i = 0; i < judgeTimeBars.Length; i++)
        {
            judgeTimeBars[i].GetComponent<RectTransform>().sizeDelta = new Vector2(50, 0);
            vJudgeTimeValues[i].text = "";
        }

        vJust.text = "";
        vFast.text = "";
        vLate.text = "";

        pJust.text = "";
        pFast.text = "";
        pLate.text = "";

        vAverage.text = "";
    }

    public void DrawJudgeTimeGraph(Dictionary<JudgeKind, int> values, float ave)
    {
        // An empty dictionary makes Max throw; when every count is zero the method returns and
        // leaves the previous display untouched.
        float Max = values.Max(e => e.Value);
        if (Max == 0)
        {
            return;
        }

        int Fast = 0;
        int Late = 0;
        int Just = 0;

        foreach (KeyValuePair<JudgeKind, int> kvp in values)
        {
            // The JudgeKind value is the index into both arrays; with Max 40, a count of 10 gives
            // a height of 10 / 40 * 250 = 62.5.
            judgeTimeBars[(int)kvp.Key].GetComponent<RectTransform>().sizeDelta = new Vector2(50f, kvp.Value / Max * Unit2);
            vJudgeTimeValues[(int)kvp.Key].text = kvp.Value.ToString("0");

            if (kvp.Key == JudgeKind.Just)
            {
                Just += kvp.Value;
            }
            else if (kvp.Key > JudgeKind.Just)
            {
                Late += kvp.Value;
            }
            else if (kvp.Key < JudgeKind.Just)
            {
                Fast += kvp.Value;
            }
        }

        vJust.text = Just.ToString("N0");
        vFast.text = Fast.ToString("N0");
        vLate.text = Late.ToString("N0");

        int Total = Just + Fast + Late;
        // With Just 30, Fast 10 and Late 10, Total is 50 and the labels read (60.00%), (20.00%)
        // and (20.00%).
        pJust.text = Just == 0 ? "(0.00%)" : $"({(float)Just / Total * 100f:0.00}%)";
        pFast.text = Fast == 0 ? "(0.00%)" : $"({(float)Fast / Total * 100f:0.00}%)";
        pLate.text = Late == 0 ? "(0.00%)" : $"({(float)Late / Total * 100f:0.00}%)";
        // ave is scaled by 1000 before the ms suffix; the two format sections print 0.0123 as "
        // +12ms" and -0.004 as " -4ms".
        vAverage.text = (ave * 1000).ToString(" +0; -0") + "ms";
    }
}
