/*
 * Shows an approximate frames-per-second value in a TextMeshPro text, refreshed once a second from
 * the last frame's unscaled delta time.
 */
using UnityEngine;
using TMPro;

namespace General.Debugging
{
    public class FpsDisplay : MonoBehaviour
    {
        public TextMeshProUGUI textFps;
        float fps;

        void Start()
        {
            
            InvokeRepeating("GetFps", 0.5f, 1f); 
        }

        private void GetFps()
        {
            fps = (int)(1f / Time.unscaledDeltaTime);
            textFps.text = fps.ToString();
        }
    }
}
