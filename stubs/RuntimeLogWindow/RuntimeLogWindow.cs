// Stand-in for the runtime log window asset (global namespace): an on-screen console that keeps the recent log
// lines and shows them while enabled. Here "shown" means IsShown is set; the host shows Lines then.
using System.Collections.Generic;
using UnityEngine;

public class RuntimeLogWindow : MonoBehaviour
{
    private const int MaxLines = 100;

    private readonly List<string> _lines = new List<string>();

    public bool IsShown { get; private set; }

    public IReadOnlyList<string> Lines => _lines;

    private void Awake()
    {
        Debug.LineWritten += Keep;
    }

    private void OnDestroy()
    {
        Debug.LineWritten -= Keep;
    }

    public void EnableLogWindow(bool enable)
    {
        IsShown = enable;
    }

    private void Keep(string line)
    {
        _lines.Add(line);
        if (_lines.Count > MaxLines)
        {
            _lines.RemoveAt(0);
        }
    }
}
