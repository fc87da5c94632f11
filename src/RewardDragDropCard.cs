using UnityEngine;

public class RewardDragDropCard : MonoBehaviour
{
    public int rewardCardIndex;     // 일일 보상 카드 위치
    public int rewardCardType;      // Global.REWARD_CARD_NONE, JOKER, BOMB, MAGIC
} // class RewardDragDropCard
