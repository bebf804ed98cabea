/*
 * A single row in the trace list UI, bound to one Trace. Its toggles write the trace's locked and
 * view flags, and its buttons reach ConsoleCtrl using this row's id. The row owns the Guid, and
 * Init copies it onto the trace so TraceCtrl can pair them.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class TraceListContent : MonoBehaviour
{
    [SerializeField] public RawImage image;
    [SerializeField] public TextMeshProUGUI nameText;
    [SerializeField] public Toggle lockToggle;
    [SerializeField] public Toggle viewToggle;
    ConsoleCtrl console;
    Trace trace = null;

    System.Guid _id;
    public System.Guid ContentId { get => _id; set => _id = value; }

    /// <summary>
    /// Every instance gets a fresh Guid at construction, before Init runs.
    /// </summary>
    public TraceListContent()
    {
        ContentId = System.Guid.NewGuid();
    }

    public void Init(Trace t, ConsoleCtrl console, Texture tex)
    {
        trace = t;
        trace.id = ContentId;
        this.console = console;
        image.texture = tex;
        nameText.text = t.name;
        // Resets the row's scale to one about 0.01 seconds later.
        Invoke("InitScale", 0.01f);
    }

    void InitScale()
    {
        gameObject.GetComponent<RectTransform>().localScale = Vector3.one;
    }

    public void OpenConsole()
    {
        this.console.TraceEditorOpen(this.ContentId);
    }

    /// <summary>
    /// Does nothing until Init has bound a trace.
    /// </summary>
    public void ToggleLock()
    {
        if (trace == null)
        {
            return;
        }
        trace.locked = lockToggle.isOn;
        Field.PlaySEvalue();
    }

    public void ToggleView()
    {
        if (trace == null)
        {
            return;
        }
        trace.view = viewToggle.isOn;
        trace.UpdateView();
        Field.PlaySEvalue();
    }

    public void Remove()
    {
        this.console.TraceRemove();
    }

    public void Delete()
    {
        Destroy(this.gameObject);
    }

    /// <summary>
    /// Each toggle is flipped only when its state differs from the saved one. UpdateView runs even
    /// when view already matched.
    /// </summary>
    public void SetJTrace(JTrace jt)
    {
        if (jt.view != this.viewToggle.isOn)
        {
            this.viewToggle.isOn = !this.viewToggle.isOn;
        }
        this.trace.UpdateView();

        if (jt.locked != this.lockToggle.isOn)
        {
            this.lockToggle.isOn = !this.lockToggle.isOn;
        }
    }

    /// <summary>
    /// Copies the texture and name back from the trace after the trace has been reloaded.
    /// </summary>
    public void Reload()
    {
        image.texture = trace.image.texture;
        nameText.text = trace.name;
    }
}
