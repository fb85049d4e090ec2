/*
 * Forwards every GUI pass to the Reporter component that Awake fetches once.
 */
using UnityEngine;

public class ReporterGUI : MonoBehaviour
{
    Reporter reporter;

    void Awake()
    {
        reporter = gameObject.GetComponent<Reporter>();
    }

    void OnGUI()
    {
        reporter.OnGUIDraw();
    }
}
