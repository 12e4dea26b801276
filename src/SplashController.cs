/*
 * Fades a splash image in while the Startmenu scene loads in the background; ScreenFade starts the
 * coroutine, and the scene is only activated after the fade and the minimum hold both finish.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class SplashController : MonoBehaviour {

    [SerializeField] Image SplashScreen;
    [Tooltip("The minimum Time that the splash screen will be shown at full opacity")]
    [SerializeField] float minShowTime;

    public void ScreenFade() {
        StartCoroutine(FadeAnim());
    }

    private IEnumerator FadeAnim() {
        AsyncOperation async = SceneManager.LoadSceneAsync("Startmenu");
        async.allowSceneActivation = false;

        while (SplashScreen.color.a < 1) {
            Color col = SplashScreen.color;
            // Alpha rises by elapsed seconds, so fading from 0 to full takes about one second.
            col.a += Time.deltaTime;
            SplashScreen.color = col;
            yield return null;
        }

        yield return new WaitForSeconds(minShowTime);
        async.allowSceneActivation = true;

        while (!async.isDone) {
            yield return null;
        }
    }
}
