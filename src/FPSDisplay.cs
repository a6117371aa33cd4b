/*
 * Shows the frame time and frame rate in a small label at the top left of the screen, computed
 * from a smoothed average of Time.deltaTime.
 */
using UnityEngine;

public class FPSDisplay : MonoBehaviour
{
    float deltaTime = 0.0f;

    void Update()
    {
        // Exponential moving average: each frame moves the average 10% toward the new delta, so
        // 0.016 with a new delta of 0.033 becomes 0.0177.
        deltaTime += (Time.deltaTime - deltaTime) * 0.1f;
    }

    void OnGUI()
    {
        int w = Screen.width, h = Screen.height;

        GUIStyle style = new GUIStyle();

        Rect rect = new Rect(0, 0, w, h * 2 / 100);
        style.alignment = TextAnchor.UpperLeft;
        // Label height and font size are 2% of the screen height using integer division, so a 1000
        // px screen gives 20.
        style.fontSize = h * 2 / 100;
        style.normal.textColor = new Color(0.0f,0.0f,0.5f, 1.0f);
        float msec = deltaTime * 1000.0f;
        float fps = 1.0f / deltaTime;
        string text = string.Format("{0:0.0} ms ({1:0.} fps)", msec, fps);
        GUI.Label(rect, text, style);
    }
}
