/*
 * Manages trace images. Each one pairs a Trace object in the scene with a TraceListContent row in
 * the UI list; the pairs are held in the parallel lists traces and traceListContents and linked by
 * a shared Guid. PNGs are picked through StandaloneFileBrowser, read as raw bytes and decoded into
 * a Texture2D, with sampleTexture returned when reading or decoding fails. AddTrace and
 * TraceReload act on one file the user picks, and LoadTraces rebuilds the whole set from saved
 * JTrace records. Remove and ClearTraces destroy both halves of a pair.
 */
using SFB;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;

public class TraceCtrl : MonoBehaviour
{
    [SerializeField] Field field;
    [SerializeField] Camera eCamera;
    [SerializeField] GameObject tracePrefab;
    [SerializeField] GameObject traceListContentPrefab;
    [SerializeField] GameObject traceList;
    [SerializeField] ConsoleCtrl consoleCtrl;
    [SerializeField] Texture sampleTexture;

    /// <summary>
    /// Kept in insertion order, which decides which trace GetTraces returns when several overlap a
    /// cell.
    /// </summary>
    public List<Trace> traces = new List<Trace>();
    List<TraceListContent> traceListContents = new List<TraceListContent>();

    void Start()
    {
        consoleCtrl.InitTraceEditor();
    }

    /// <summary>
    /// Linear search by id; returns null when no trace matches.
    /// </summary>
    public Trace GetTrace(System.Guid id)
    {
        if (traces.Any(t => t.id == id))
        {
            return traces.First(t => t.id == id);
        }
        return null;
    }

    /// <summary>
    /// An empty path means the dialog was cancelled, and nothing happens. "ERROR" means the dialog
    /// threw; in that case a failure message is printed and the failure sound plays.
    /// </summary>
    public void AddTrace()
    {
        Texture tex = null;
        string path = "";
        (tex, path) = GetTextureFromPNG();
        if (path == "")
        {
            return;
        }
        else if (path == "ERROR")
        {
            field.PrintLog(EditLog.MessageKey.LOAD_PNG_FAILED);
            field.PlaySEFailed();
            return;
        }

        TraceListContent traceListContent = Instantiate(traceListContentPrefab).GetComponent<TraceListContent>();
        Trace trace = Instantiate(tracePrefab).GetComponent<Trace>();
        // The trace takes the row's ContentId, and the row's Init sets it again, so both halves
        // carry the same id for Remove and TraceReload to match on.
        trace.Init(eCamera, tex, path, traceListContent.ContentId);
        traces.Add(trace);
        traceListContent.Init(trace, consoleCtrl, tex);
        traceListContents.Add(traceListContent);
        traceListContent.transform.SetParent(traceList.transform);
        // Places the row at the same index it has in traceListContents.
        traceListContent.transform.SetSiblingIndex(traceListContents.Count - 1);

        field.PlaySESuccess();
    }

    /// <summary>
    /// Returns (null, "ERROR") if the dialog throws. When nothing is chosen it returns
    /// sampleTexture with an empty path, because reading an empty path fails. Otherwise it returns
    /// the decoded texture with its path.
    /// </summary>
    public (Texture, string) GetTextureFromPNG()
    {
        string defaultDirectory = "";
        defaultDirectory = KANGEKI.musicDirectory;
        string path = "";
        try
        {
            var extensions = new[] {
                new ExtensionFilter("PNG image", "png"),
            };
            string[] paths = StandaloneFileBrowser.OpenFilePanel("Open File", defaultDirectory, "png", false);
            path = paths.Length == 0 ? "" : paths[0];
        }
        catch (System.Exception e)
        {
            Debug.LogError(e);
            return (null, "ERROR");
        }
        return (GetTextureFromPath(path), path);
    }

    /// <summary>
    /// Any read failure, including a missing file, gives sampleTexture rather than null.
    /// </summary>
    public Texture GetTextureFromPath(string path)
    {
        byte[] bytes = ReadPngFile(path);
        if (bytes == null)
        {
            return sampleTexture;
        }
        Texture tex = ReadByBinary(bytes);
        return tex;
    }

    // Read image from binary data
    public Texture ReadByBinary(byte[] bytes)
    {
        try
        {
            // Starts at 1x1; LoadImage resizes it to the decoded image.
            Texture2D tex = new Texture2D(1, 1);
            tex.LoadImage(bytes);
            return tex;
        }
        catch (System.Exception)
        {
            return sampleTexture;
        }
    }

    // Raed png file.
    public byte[] ReadPngFile(string path)
    {
        try
        {
            using (System.IO.FileStream stream = new System.IO.FileStream(path, System.IO.FileMode.Open, System.IO.FileAccess.Read))
            {
                System.IO.BinaryReader bin = new System.IO.BinaryReader(stream);
                // Reads the whole file in one call, sized by the stream length.
                byte[] values = bin.ReadBytes((int)bin.BaseStream.Length);
                bin.Close();
                return values;
            }
        }
        catch (System.Exception)
        {
            Debug.Log("PNG file cloud't open");
            return null;
        }
    }

    /// <summary>
    /// Returns the first trace, in insertion order, whose Isin accepts the cell, or null if none
    /// does.
    /// </summary>
    public Trace GetTraces(int z, int x)
    {
        var query = traces.Where(t => t.Isin(z, x));
        if (query.Any())
        {
            return query.First();
        }
        return null;
    }

    public void Remove(Trace tr)
    {
        tr.Delete();
        traces.Remove(tr);
        // Finds the row by the id that TraceListContent.Init copied onto the trace.
        TraceListContent content = traceListContents.FirstOrDefault(c => c.ContentId == tr.id);
        content.Delete();
        traceListContents.Remove(content);
    }

    public void SaveGuidImage()
    {
        return;
    }

    /// <summary>
    /// Destroys every trace and row before emptying both lists, so no scene object is left without
    /// a list entry.
    /// </summary>
    public void ClearTraces()
    {
        foreach (Trace trace in traces)
        {
            trace.Delete();
        }
        traces.Clear();
        foreach (TraceListContent content in traceListContents)
        {
            content.Delete();
        }
        traceListContents.Clear();
    }

    /// <summary>
    /// Missing files are counted but still loaded, each with sampleTexture. Any count above zero
    /// prints one failure message and plays no sound.
    /// </summary>
    public void LoadTraces(JTrace[] jtraces)
    {
        ClearTraces();
        int errCount = 0;
        foreach (JTrace jt in jtraces)
        {
            if (!System.IO.File.Exists(jt.path))
            {
                errCount++;
            }
            var tex = GetTextureFromPath(jt.path);
            TraceListContent traceListContent = Instantiate(traceListContentPrefab).GetComponent<TraceListContent>();
            Trace trace = Instantiate(tracePrefab).GetComponent<Trace>();
            trace.Init(eCamera, tex, jt.path, traceListContent.ContentId);
            trace.SetJTrace(jt);
            traces.Add(trace);
            traceListContent.Init(trace, consoleCtrl, tex);
            traceListContent.SetJTrace(jt);
            traceListContents.Add(traceListContent);
            traceListContent.transform.SetParent(traceList.transform);
            traceListContent.transform.SetSiblingIndex(traceListContents.Count - 1);
        }
        if(errCount > 0)
        {
            field.PrintLog(EditLog.MessageKey.LOAD_PNG_FAILED);
        }
    }

    public void EnabledGuidImageMode(bool b)
    {
        foreach (Trace trace in traces)
        {
            trace.gameObject.GetComponent<UnityEngine.EventSystems.EventSystem>().enabled = b;
        }
    }

    /// <summary>
    /// Handles cancel and error the same way as AddTrace. On success, the trace and its row, if one
    /// is found, both refresh from the new image.
    /// </summary>
    public void TraceReload(Trace trace)
    {
        Texture tex = null;
        string path = "";
        (tex, path) = GetTextureFromPNG();
        if (path == "")
        {
            return;
        }
        else if (path == "ERROR")
        {
            field.PrintLog(EditLog.MessageKey.LOAD_PNG_FAILED);
            field.PlaySEFailed();
            return;
        }

        trace.Reload(tex, path);
        TraceListContent jt = traceListContents.FirstOrDefault(l => l.ContentId == trace.id);
        jt?.Reload();
        field.PlaySESuccess();
    }
}
