/*
 * Flashes an Image with a fast fade-in to full opacity followed by a slower fade-out, after which
 * the image is disabled. Awake hides the image and makes it fully transparent, and Blink restarts
 * the coroutine that runs both fades.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace VirtualStudio3.Ui3.Overlays
{
    public class UiGlow3 : MonoBehaviour
    {
        private Color _color;
        private Image _image;

        private void Awake()
        {
            _image       = GetComponent<Image>();
            _image.enabled = false;
            _color       = _image.color;
            _color.a     = 0;
            _image.color = _color;
        }

        private void OnDestroy()
        {
            StopAllCoroutines();
        }

        public void Blink()
        {
            // Stops a running blink; the new fade-in starts from the alpha reached so far, because
            // _color still holds it.
            StopAllCoroutines();
            StartCoroutine(IeBlink());
        }

        private IEnumerator IeBlink()
        {
            var start = _color.a;
            _image.enabled = true;
            var t = 0f;
            while (t < 1)
            {
                // 200/25 is 8, so the fade-in takes about 1/8 second, which is roughly 8 frames at
                // 60 fps.
                t += Time.deltaTime * 200 / 25;
                _color.a = Mathf.SmoothStep(start, 1, t);
                _image.color = _color;
                yield return null;
            }
            t = 0f;
            while (t < 1)
            {
                // 40/40 is 1, so the fade-out takes about one second.
                t += Time.deltaTime * 40 / 40;
                _color.a = Mathf.SmoothStep(1, 0, t);
                _image.color = _color;
                yield return null;
            }
            _image.enabled = false;
        }
    }
}
