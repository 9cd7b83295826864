/*
 * Fills an item detail panel's name, description and picture from strings that callers supply.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class QnItemInfo : MonoBehaviour {
	
	public TextMeshProUGUI _item_name;
	public UnityEngine.UI.Image _item_image;
	public TextMeshProUGUI _item_description;
	public GameObject _blackness;
	
	public QnElement _item_ui_controller;
	
	
	public QnItemInfo() {}
	
	public void SetItemName(string itemName)
	{
		_item_name.text = itemName;
	}
	
	public void SetItemDescription(string itemDescription)
	{
		_item_description.text = itemDescription;
	}
	
	public void SetItemImage(string itemImage)
	{
		// The sprite comes from a Resources path built by prefixing the given key; a key with no
		// matching asset leaves a null sprite.
		_item_image.sprite = Resources.Load<Sprite>("_interface/hud/_textures/interface_" + itemImage);
	}
		
}
