// Plain stand-in for the Standard Assets image effects: nothing is drawn, so there is no material and no distortion pass.
using System;
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
	public class ImageEffectBase : MonoBehaviour
	{
		protected Material material
		{
			get { return null; }
		}
	}

	public static class ImageEffects
	{
		public static void RenderDistortion(Material material, RenderTexture source, RenderTexture destination, float angle, Vector2 center, Vector2 radius)
		{
		}
	}
}
