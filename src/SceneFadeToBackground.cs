using UnityEngine;

public class SceneFadeToBackground : SceneFadeInOut {

    private Color m_destColor = Color.clear;

    private void FadeToDest (float speed) {
        // Lerp the colour of the texture between itself and the destination colour.
        GetComponent<SpriteRenderer> ().color = Color.Lerp (GetComponent<SpriteRenderer> ().color, m_destColor, speed * fadeSpeed * Time.deltaTime);
    }

    public override void Update () {
        FadeToDest (1f);
    }

    public override void EndScene (float speed) {
        GetComponent<SpriteRenderer> ().enabled = true;
        m_destColor = Color.white;
        FadeToDest (speed);
    }
}
