// Stand-in for what the game's scenes do on their own in the engine: the events that the scenes'
// animations raise (the intro's animation events, the login title's end) and that no script calls.
using System.Collections;
using UnityEngine;

namespace Host
{
    /// <summary>The intro animation: its events OnStartIntroReady, OnStartIntroAni and, at its end, OnEnd(1).</summary>
    public class IntroEvents : MonoBehaviour
    {
        public float IntroSeconds = 6f;

        IEnumerator Start()
        {
            var intro = GetComponent<IntroRunning>();
            var animator = GetComponent<Animator>();
            intro.OnStartIntroReady();
            while (!animator.GetBool("start"))
                yield return null;
            intro.OnStartIntroAni();
            yield return new WaitForSeconds(IntroSeconds);
            intro.OnEnd(1);
        }
    }

    /// <summary>The login title: when its animation has played, the scene calls StartLogin.</summary>
    public class LoginEvents : MonoBehaviour
    {
        public float TitleSeconds = 1f;

        IEnumerator Start()
        {
            yield return new WaitForSeconds(TitleSeconds);
            GetComponent<LoginScene>().StartLogin();
        }
    }
}
