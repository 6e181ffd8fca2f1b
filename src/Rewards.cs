/// <summary>
/// What a watched rewarded video pays (see AdsManager.Update).
/// </summary>
public static class Rewards
{
    public enum RewardType
    {
        Reward,
        Continue,
        DailyReward2x
    }
}
