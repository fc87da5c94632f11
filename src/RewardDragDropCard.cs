/*
 * Handles a daily reward card that can be dragged. On release it first runs the base drag logic.
 * If the drop surface has a CardItem and the card type is joker, bomb or magic, it hands the
 * surface and itself to the matching MainGameManager method. In every other case it reports the
 * drag end through onDailyCardDragEnd.
 */
using UnityEngine;

public class RewardDragDropCard : UIDragDropItem
{
    public int rewardCardIndex;     // 일일 보상 카드 위치
    public int rewardCardType;      // Global.REWARD_CARD_NONE, JOKER, BOMB, MAGIC

    protected override void OnDragDropRelease (GameObject surface)
    {
        // The base release runs first, before any reward is applied.
        base.OnDragDropRelease (surface);

        if (surface != null && surface.GetComponent<CardItem> () != null) {
            if (rewardCardType == Global.REWARD_CARD_JOKER) {
                MainGameManager.ME.addJokerCardLine (surface, gameObject);
                return;
            } else if (rewardCardType == Global.REWARD_CARD_BOMB) {
                MainGameManager.ME.addBombCardLine (surface, gameObject);
                return;
            } else if (rewardCardType == Global.REWARD_CARD_MAGIC) {
                MainGameManager.ME.addMagicCardLine (surface, gameObject);
                return;
            }
        }

        // This is reached for a null surface, a surface without a CardItem, or any other card
        // type.
        MainGameManager.ME.onDailyCardDragEnd (gameObject);
    }
} // class RewardDragDropCard
