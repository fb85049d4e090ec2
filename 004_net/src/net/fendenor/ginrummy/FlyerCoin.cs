/*
 * One coin in a flyer burst. Its scale, alpha and sideways offset follow the progress t passed to
 * Notify. Instantiate picks a random animator speed and a random offset of up to positionDeviation
 * on each axis.
 */
using UnityEngine;
using UnityEngine.UI;

namespace net.fendenor.ginrummy {
    public class FlyerCoin : FlyerController.Flyer {
        private Image image;

        public GameObject coin;
        
        public AnimationCurve scaleCurve;
        
        public AnimationCurve alphaCurve;
        
        public float positionDeviation;
        
        private Vector2 maxDeviation;

        public override void Instantiate()
        {
            image = coin.GetComponent<Image>();
            // A random speed between 0.5 and 2 makes the coins in one burst animate out of step.
            coin.GetComponent<Animator>().speed = Random.Range(0.5f, 2);
            float x = Random.Range(-positionDeviation, positionDeviation);
            float y = Random.Range(-positionDeviation, positionDeviation);
            maxDeviation = new Vector2(x, y);
        }

        public override void Notify(float t)
        {
            float scale = scaleCurve.Evaluate(t);
            transform.localScale = new Vector3(scale, scale, scale);

            Color color = image.color;
            color.a = alphaCurve.Evaluate(t);
            image.color = color;

            // For example, t = 0 and t = 1 give a factor of 0 and t = 0.5 gives 1, so the coin
            // bows out to maxDeviation at mid-flight and comes back to the path.
            Vector2 position = maxDeviation * InverseParabola01(t);
            coin.transform.localPosition = new Vector3(position.x, position.y);
        }

        private static float InverseParabola01(float t)
        {
            return -Mathf.Pow(2 * t - 1, 2) + 1;
        }
    }
}
