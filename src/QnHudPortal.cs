/*
 * Scene-switching HUD button: on click, unless global input is disabled, it wobbles its element
 * and loads _destination.
 */
using UnityEngine;
using UnityEngine.UI;

public class QnHudPortal : QnEvent {
	
	public string _destination;
	
	
	public QnHudPortal() {}
	
	public void Click() {
		if (!TGlobalSingleton<QnGame>.Instance.disabledInput)
		{
			_element.Wobble(1f, 7, 3);
			TGlobalSingleton<QnGame>.Instance.SwitchScene(_destination);
		}
	}
}
