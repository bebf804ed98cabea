// Stand-in for the Fade asset (global namespace): a screen fade component that src only holds in a field.
public class Fade : UnityEngine.MonoBehaviour { }
