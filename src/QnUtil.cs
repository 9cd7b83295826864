using System.Collections.Generic;
using System.Globalization;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class QnUtil
{
	#region Scenes

	public static string GetActiveSceneName()
	{
		return SceneManager.GetActiveScene().name;
	}

	/// <summary>
	/// The scene's root object is named after the scene and carries its script, named by the
	/// scene name without the "NN_NN_" prefix: "01_00_castle_map" gives SceneCastleMap and
	/// "00_00_splash_screen" gives SceneSplashScreen. Null when either is missing.
	/// </summary>
	public static MonoBehaviour GetSceneClass(string sceneName)
	{
		GameObject root = GameObject.Find(sceneName);
		if (root == null)
		{
			return null;
		}
		return root.GetComponent("Scene" + ConvertUpperCase(sceneName.Substring(6))) as MonoBehaviour;
	}

	public static MonoBehaviour GetMainSceneClass()
	{
		return GetSceneClass(GetActiveSceneName());
	}

	public static void PauseGame(bool paused)
	{
		Time.timeScale = paused ? 0f : 1f;
		AudioListener.pause = paused;
	}

	#endregion

	#region Names and text

	/// <summary>
	/// snake_case to PascalCase, digits and the case of later letters kept: "help_button" gives
	/// "HelpButton", "ch4_the_house1" gives "Ch4TheHouse1". Spaces separate words too.
	/// </summary>
	public static string ConvertUpperCase(string name)
	{
		StringBuilder result = new StringBuilder(name.Length);
		bool wordStart = true;
		foreach (char c in name)
		{
			if (c == '_' || c == ' ')
			{
				wordStart = true;
			}
			else
			{
				result.Append(wordStart ? char.ToUpperInvariant(c) : c);
				wordStart = false;
			}
		}
		return result.ToString();
	}

	/// <summary>
	/// The reverse: PascalCase or camelCase to lower snake_case, "PhotoPuzzle" gives
	/// "photo_puzzle". A name already in snake_case comes back lowered.
	/// </summary>
	public static string ConvertLowerCase(string name)
	{
		StringBuilder result = new StringBuilder(name.Length + 4);
		for (int i = 0; i < name.Length; i++)
		{
			char c = name[i];
			if (char.IsUpper(c) && i > 0 && (char.IsLower(name[i - 1]) || char.IsDigit(name[i - 1])))
			{
				result.Append('_');
			}
			result.Append(char.ToLowerInvariant(c));
		}
		return result.ToString();
	}

	public static string Capitalize(string text)
	{
		if (string.IsNullOrEmpty(text))
		{
			return text;
		}
		return char.ToUpper(text[0]) + text.Substring(1);
	}

	/// <summary>
	/// The number after the last '_', or 0 when there is none: "case_07" gives 7, "help_button"
	/// gives 0.
	/// </summary>
	public static int GetObjectIndex(string objName)
	{
		int separator = objName.LastIndexOf('_');
		int index;
		if (separator < 0 || !int.TryParse(objName.Substring(separator + 1), NumberStyles.None, CultureInfo.InvariantCulture, out index))
		{
			return 0;
		}
		return index;
	}

	/// <summary>
	/// Only labels the values in a save's debug trace.
	/// </summary>
	public static string NameOf<T>(T value)
	{
		return typeof(T).Name;
	}

	/// <summary>
	/// Thousands grouped: 1750000 gives "1,750,000".
	/// </summary>
	public static string FormatNumber(int value)
	{
		return value.ToString("N0", CultureInfo.InvariantCulture);
	}

	/// <summary>
	/// Shuffles the letters inside each word; the words stay in place.
	/// </summary>
	public static string ScrambleHoItemName(string name)
	{
		string[] words = name.Split(' ');
		for (int w = 0; w < words.Length; w++)
		{
			char[] letters = words[w].ToCharArray();
			Reshuffle(ref letters);
			words[w] = new string(letters);
		}
		return string.Join(" ", words);
	}

	/// <summary>
	/// Breaks the text at spaces so that each line fits the box's width, so a typewriter can reveal
	/// it without words jumping lines.
	/// </summary>
	public static string WrapTMPString(TextMeshPro box, string text)
	{
		if (string.IsNullOrEmpty(text))
		{
			return text;
		}
		float width = box.rectTransform.rect.width;
		StringBuilder result = new StringBuilder(text.Length);
		string[] paragraphs = text.Split('\n');
		for (int p = 0; p < paragraphs.Length; p++)
		{
			if (p > 0)
			{
				result.Append('\n');
			}
			string line = string.Empty;
			foreach (string word in paragraphs[p].Split(' '))
			{
				string longer = line.Length == 0 ? word : line + " " + word;
				if (line.Length > 0 && box.GetPreferredValues(longer).x > width)
				{
					result.Append(line).Append('\n');
					line = word;
				}
				else
				{
					line = longer;
				}
			}
			result.Append(line);
		}
		return result.ToString();
	}

	#endregion

	#region Time

	public static int SecondsToWeeks(int seconds)
	{
		return seconds / 604800;
	}

	public static int SecondsToDays(int seconds)
	{
		return seconds / 86400;
	}

	/// <summary>
	/// Hours, minutes and seconds: 3725 gives "01:02:05".
	/// </summary>
	public static string SecondsToTimeString(int seconds)
	{
		return string.Format("{0:D2}:{1:D2}:{2:D2}", seconds / 3600, seconds / 60 % 60, seconds % 60);
	}

	#endregion

	#region Screen and sprites

	/// <summary>
	/// Sizes the image to its new sprite, drawn at pixelsPerUnit sprite pixels per 100 canvas
	/// pixels: 100 is the sprite's own pixel size, 1000 a tenth of it.
	/// </summary>
	public static void SetImageSpriteSize(ref Image img, float pixelsPerUnit)
	{
		img.rectTransform.sizeDelta = img.sprite.rect.size * (100f / pixelsPerUnit);
	}

	/// <summary>
	/// The point on the HUD canvas under the mouse.
	/// </summary>
	public static Vector3 CalculatePositionFromMouseToRectTransform(Canvas canvas, Camera camera)
	{
		Vector3 position;
		RectTransformUtility.ScreenPointToWorldPointInRectangle((RectTransform)canvas.transform, Input.mousePosition, canvas.worldCamera, out position);
		return position;
	}

	/// <summary>
	/// The point on the HUD canvas over a game-world point seen by the camera.
	/// </summary>
	public static Vector3 CalculatePositionFromTransformToRectTransform(Canvas canvas, Vector3 worldPosition, Camera camera)
	{
		Vector3 position;
		RectTransformUtility.ScreenPointToWorldPointInRectangle((RectTransform)canvas.transform, camera.WorldToScreenPoint(worldPosition), canvas.worldCamera, out position);
		return position;
	}

	/// <summary>
	/// The game-world point under a point of the HUD canvas, on the camera's z = 0 plane.
	/// </summary>
	public static Vector3 CalculatePositionFromRectTransformToTransform(Canvas canvas, Vector3 canvasPosition, Camera camera)
	{
		Vector3 screen = RectTransformUtility.WorldToScreenPoint(canvas.worldCamera, canvasPosition);
		screen.z = -camera.transform.position.z;
		return camera.ScreenToWorldPoint(screen);
	}

	public static Vector3 GetWorldPosition(Vector3 screenPosition)
	{
		return Camera.main.ScreenToWorldPoint(screenPosition);
	}

	/// <summary>
	/// The 2D collider under the mouse, or null.
	/// </summary>
	public static Collider2D PointerRaycast()
	{
		return Physics2D.Raycast(Camera.main.ScreenToWorldPoint(Input.mousePosition), Vector2.zero).collider;
	}

	/// <summary>
	/// The element of the topmost UI object under the mouse, or null.
	/// </summary>
	public static QnElement GraphicRaycast()
	{
		PointerEventData pointer = new PointerEventData(EventSystem.current);
		pointer.position = Input.mousePosition;
		List<RaycastResult> results = new List<RaycastResult>();
		EventSystem.current.RaycastAll(pointer, results);
		foreach (RaycastResult result in results)
		{
			QnElement element = result.gameObject.GetComponent<QnElement>();
			if (element)
			{
				return element;
			}
		}
		return null;
	}

	/// <summary>
	/// Shuffles the array in place (Fisher-Yates).
	/// </summary>
	public static void Reshuffle<T>(ref T[] array)
	{
		for (int i = array.Length - 1; i > 0; i--)
		{
			int j = Random.Range(0, i + 1);
			T temp = array[i];
			array[i] = array[j];
			array[j] = temp;
		}
	}

	#endregion
}
