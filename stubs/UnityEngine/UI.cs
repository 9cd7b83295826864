// Stand-in for the Unity engine: the UI components (UnityEngine.UI) and their UIBehaviour base.
// Headless: nothing is laid out or drawn; these keep the state the game sets and reads back.
using UnityEngine.EventSystems;

namespace UnityEngine.EventSystems
{
	public abstract class UIBehaviour : MonoBehaviour { }
}

namespace UnityEngine.UI
{
	public abstract class Graphic : UIBehaviour
	{
		private Material _material;

		public virtual Color color { get; set; } = Color.white;

		public RectTransform rectTransform { get { return GetComponent<RectTransform>(); } }

		// With none set, the graphic uses a default UI material that carries a _Color tint.
		public virtual Material material
		{
			get
			{
				if (_material == null)
				{
					_material = new Material(Shader.Find("UI/Default")) { name = "Default UI Material" };
					_material.color = Color.white;
				}
				return _material;
			}
			set { _material = value; }
		}
	}

	public abstract class MaskableGraphic : Graphic { }

	public class Image : MaskableGraphic
	{
		private float _fillAmount = 1f;

		public Sprite sprite { get; set; }
		public float fillAmount { get { return _fillAmount; } set { _fillAmount = Mathf.Clamp01(value); } }

		// Sizes the RectTransform to the sprite's pixel size (100 pixels per unit on a 100 reference canvas).
		public void SetNativeSize()
		{
			RectTransform rt = rectTransform;
			if (sprite != null && rt != null) rt.sizeDelta = new Vector2(sprite.rect.width, sprite.rect.height);
		}
	}

	public class RawImage : MaskableGraphic { }

	public class ScrollRect : UIBehaviour
	{
		public float horizontalNormalizedPosition { get; set; }
	}

	public abstract class LayoutGroup : UIBehaviour
	{
		public RectOffset padding { get; set; } = new RectOffset();
	}

	public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
	{
		public float spacing { get; set; }
	}

	public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup { }
}
