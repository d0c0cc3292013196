// Stand-in for Unity's UnityEngine.MonoBehaviour (no engine here): script base; messages are sent by Engine.
using System.Collections;

namespace UnityEngine;

public class MonoBehaviour : Behaviour
{
    public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);

    public void StopAllCoroutines() => Engine.routines.ForEach(c => c.done |= c.owner == this);
}
