using UnityEngine;
using System.Collections;

/// <summary>
/// Drives a full-screen sprite that fades in from black when the scene starts and out to black on
/// EndScene.
/// </summary>
public class SceneFadeInOut : MonoBehaviour {

    public bool StartClear;
    public float fadeSpeed = 1.5f;          // Speed that the screen fades to and from black.

    private bool sceneStarting = true;      // Whether or not the scene is still fading in.

    private void Awake () {
        if (StartClear) {
            GetComponent<SpriteRenderer>().color = Color.clear;       // Set the fade to be clear initially.
        }
    }

    public virtual void Update () {
        // If the scene is starting, fade out from black.
        if (sceneStarting) {
            StartScene ();
        }
    }

    private void FadeToClear () {
        // Lerp the colour of the texture between itself and transparent.
        GetComponent<SpriteRenderer> ().color = Color.Lerp (GetComponent<SpriteRenderer> ().color, Color.clear, fadeSpeed * Time.deltaTime);
    }

    public void SetToClear () {
        GetComponent<SpriteRenderer> ().color = Color.clear;
    }

    private IEnumerator FadeToBlack (float speed) {
        // Lerp the colour of the texture between itself and black.
        while(GetComponent<SpriteRenderer> ().color != Color.black) {
            GetComponent<SpriteRenderer> ().color = Color.Lerp (GetComponent<SpriteRenderer> ().color, Color.black, speed * fadeSpeed * Time.deltaTime);

            yield return null;
        }
    }

    public void StartScene () {
        FadeToClear ();

        // If the screen is almost blank...
        if (GetComponent<SpriteRenderer> ().color.a <= 0.05f) {
            GetComponent<SpriteRenderer> ().color = Color.clear;               // ... set the colour to clear and ...
            GetComponent<SpriteRenderer> ().enabled = false;
            sceneStarting = false;         // ... set sceneStarting to false.
        }
    }

    public virtual void EndScene (float speed) {
        // The renderer is re-enabled because the fade-in turned it off. Clearing sceneStarting
        // stops Update from fading back toward clear.
        GetComponent<SpriteRenderer> ().enabled = true;
        sceneStarting = false;
        // Start fading towards black.
        StartCoroutine(FadeToBlack(speed));
    }
}
