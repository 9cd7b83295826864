using UnityEngine;
using TMPro;
using UnityEngine.EventSystems;

/// <summary>
/// Class <c>QnShopTab</c>.  Used in Shop scene for displaying tabs.
/// </summary>
public class QnShopTab : QnEvent
{
    [Header("Tab properties")]
    public TextMeshProUGUI title;
    public int tabId;

    /// <summary>
    /// The tab disables itself and lights its glow before the shop switches. SwitchTab reverts this
    /// if tab 2 cannot open.
    /// </summary>
    public override void PointerUp(PointerEventData e)
    {
        Disable();
        glow.Show();
        TGlobalSingleton<QnShop>.Instance.SwitchTab(tabId);
    }

    public void SetTitle(string tabTitle)
    {
        title.text = tabTitle;
    }
}
