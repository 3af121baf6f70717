/*
 * Exposes one method that sets the shared daily reward manager's rewardReady flag to true.
 */
using UnityEngine;

public class AnimationEvents : MonoBehaviour
{
    public void DailyRewardReady()
    {
        Game_Data.gm.dailyRewardManager.rewardReady = true;
    }
}
