// Stand-in for Unity's UnityEngine.Coroutine, WaitForSeconds and WaitForEndOfFrame (no engine here): Engine resumes them.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine;

public sealed class Coroutine
{
    internal MonoBehaviour owner;
    internal List<IEnumerator> stack = new List<IEnumerator>();
    internal object wait;
    internal float until;
    internal int frame;
    internal bool done;
}

public sealed class WaitForSeconds
{
    internal float seconds;

    public WaitForSeconds(float seconds) => this.seconds = seconds;
}

public sealed class WaitForEndOfFrame
{
}
