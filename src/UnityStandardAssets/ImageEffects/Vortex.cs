/*
 * Applies a vortex distortion as a camera image effect that also runs in edit mode. Each rendered
 * frame passes the source and destination to RenderDistortion with the set angle, center and
 * radius.
 */
using UnityEngine;
namespace UnityStandardAssets.ImageEffects {
    [ExecuteInEditMode]
    [AddComponentMenu("Image Effects/Displacement/Vortex")]
    public class Vortex : ImageEffectBase {
        public Vector2 radius = new Vector2(0.4f, 0.4f);
        public float angle = 50f;
        public Vector2 center = new Vector2(0.5f, 0.5f);

        private void OnRenderImage(RenderTexture source, RenderTexture destination) {
            ImageEffects.RenderDistortion(material, source, destination, angle, center, radius);
        }
    }
}
