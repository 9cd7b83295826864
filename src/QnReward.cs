/*
 * Shows a reward item as an icon in the holder image, sized through QnUtil.SetImageSpriteSize with
 * 1000, plus a "+count name" label. One SetRewardItem overload takes the sprite directly. The
 * other looks the sprite up in _rewards by the reward type's integer value, so _rewards must be
 * ordered to match that enum.
 */
using UnityEngine;

public class QnReward : TGlobalSingleton<QnReward>
{
    public Sprite[] _rewards;
    public QnElement _rewardItemHolder;
    public QnElement _rewardText;

    public void SetRewardItem( Sprite rewardImage, QnDailyReward.RewardType type, int count )
    {
        _rewardItemHolder._image.sprite = rewardImage;
        QnUtil.SetImageSpriteSize( ref _rewardItemHolder._image, 1000 );
        SetText( type, count.ToString() );
    }

    public void SetRewardItem( QnDailyReward.RewardType type, int count )
    {
        _rewardItemHolder._image.sprite = _rewards[ ( int ) type ];
        QnUtil.SetImageSpriteSize( ref _rewardItemHolder._image, 1000 );
        SetText( type, count.ToString() );
    }

    public void SetText( QnDailyReward.RewardType type, string text )
    {
        _rewardText.Show( 1f );

        // Each listed type gets its localized noun. For example, ENERGY with "5" shows "+5 "
        // followed by the "energy" text. Any other type empties the label, although the label
        // itself is still shown.
        switch ( type )
        {
            case QnDailyReward.RewardType.ENERGY:
                _rewardText._textMeshProUgui.text = "+" + text + " " + TGlobalSingleton<QnGame>.Instance.GetLocalText( "energy" );
                break;
            case QnDailyReward.RewardType.HINT:
                _rewardText._textMeshProUgui.text = "+" + text + " " + TGlobalSingleton<QnGame>.Instance.GetLocalText( "hint" );
                break;
            case QnDailyReward.RewardType.MAGNET:
                _rewardText._textMeshProUgui.text = "+" + text + " " + TGlobalSingleton<QnGame>.Instance.GetLocalText( "magnet" );
                break;
            case QnDailyReward.RewardType.MONEY:
                _rewardText._textMeshProUgui.text = "+" + text + " " + TGlobalSingleton<QnGame>.Instance.GetLocalText( "cash" );
                break;
            default:
                _rewardText._textMeshProUgui.text = string.Empty;
                break;
        }
    }
}
