/*
 * Tracks clicks on elements that must be tapped in array order. On pointer down, colliders under
 * the cursor are matched to elements by GameObject name, and the first matching element is
 * handled. If it is visible, it is hidden and reported. A match with the expected element advances
 * the index, and completion fires after the last one. Any other match fires the miss event, shows
 * every element again and resets the count.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// A serializable UnityEvent subclass lets a string-argument event be set up in the inspector.
/// </summary>
[System.Serializable] public class oneVarInvoke:UnityEvent<string>{}


public class QnClickOrder : TSingleton<QnClickOrder> {

	public QnElement[] _click_order_elements;
	public int _current_click;

	public UnityEvent taskOnCompleted;
	[SerializeField] public oneVarInvoke taskOnClick;
	public oneVarInvoke taskOnHit;
	public oneVarInvoke taskOnMiss;
	
	public override void PointerDown(PointerEventData eventData)
	{
		// A ray with zero direction returns every collider at the cursor point.
		var hits = Physics2D.RaycastAll(Camera.main.ScreenToWorldPoint(Input.mousePosition), Vector2.zero);
		// _current_click stays below the array length: completion and a miss both set it back to 0.
		QnElement expectedElement = _click_order_elements[_current_click];
		bool found = false;
		if (hits.Length > 0)
		{
			for (int i = 0; i < hits.Length; i++)
			{
				if (hits[i].collider)
				{
					for(int m=0;m<_click_order_elements.Length;m++)
					{	
						// Matching is by name, so same-named elements are indistinguishable; the
						// search stops at the first name match even if that element is hidden.
						if(_click_order_elements[m].gameObject.name == hits[i].collider.gameObject.name)
						{
							if(_click_order_elements[m].IsVisible())
							{
								_click_order_elements[m].Hide(0, true);
								taskOnClick?.Invoke(_click_order_elements[m].name);

								// Example with elements A, B, C: tapping A advances to 1; tapping
								// C next hides it but misses, so all reappear and the index
								// returns to 0.
								if (hits[i].collider.gameObject.name == expectedElement.gameObject.name)
								{
									taskOnHit?.Invoke(_click_order_elements[m].name);
									_current_click++;
									if(_current_click>=_click_order_elements.Length)
									{
										taskOnCompleted?.Invoke();
										_current_click = 0;
									}
								}
								else
								{
									taskOnMiss?.Invoke(_click_order_elements[m].name);
									for(int j=0 ;j<_click_order_elements.Length;j++)
									{
										_click_order_elements[j].Show(1);
									}
									_current_click = 0;
								}
							}
							found = true;
							break;
						}
					}
					if (found) break;
				}
			}
		}
	}
}
