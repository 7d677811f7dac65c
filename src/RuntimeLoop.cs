/*
 * Each frame, Q requests quit and Space toggles timeScale between 0 and 1.
 */
using UnityEngine;

public class RuntimeLoop : MonoBehaviour
{
    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Q))
        {
            Application.Quit();
        }

        if (Input.GetKeyDown(KeyCode.Space))
        {
            Time.timeScale = (Time.timeScale < 0.01f) ? 1f : 0.0f;
        }
    }
}
