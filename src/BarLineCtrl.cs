using UnityEngine;
#nullable disable

public class BarLineCtrl : NoteControllerBase {
    [SerializeField]
    private GameObject barLine;
    public float centerPosition;
    public float centerScale;
    public float beat;
    public float beatPosition;
    private float count = 1f;

    /// <summary>
    /// Position and scale are applied once here, so later changes to centerPosition or centerScale
    /// do not move the line.
    /// </summary>
    private void Start() {
        Vector3 localPosition = barLine.transform.localPosition;
        localPosition.x = centerPosition;
        barLine.transform.localPosition = localPosition;
        Vector3 localScale = barLine.transform.localScale;
        localScale *= centerScale;
        barLine.transform.localScale = localScale;
    }

    private void Update() {
        AllPerfect();
    }

    /// <summary>
    /// The line is removed once the judged beat reaches its beat, unless it is already removed or
    /// skipped.
    /// </summary>
    private void AllPerfect() {
        if (!noteProp.IsRemoved && !noteProp.IsWarped && beat <= GameCtrl.currentJusticeBeat) {
            DestroyNote();
        }
    }
}
