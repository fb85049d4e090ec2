// Stand-in for the Reporter log viewer (an in-game console drawn with the engine's immediate-mode
// GUI). Nothing is drawn here, so its GUI pass does nothing; the engine stand-in's Debug already
// writes the log to standard output.
using UnityEngine;

public class Reporter : MonoBehaviour
{
    public void OnGUIDraw()
    {
    }
}
