/*
 * Event names passed to Unity Analytics custom events, covering social login, rating prompts,
 * hints, the level and box screens, level completion, box unlocks, ads, purchases and exceptions.
 * GameCore sends LevelPassed when a level is passed.
 */
using System;

namespace RayTrace
{
    public static class AnalyticsHelper
    {
        public static string SocialLoginDisabled = "SocialLoginDisabled";
        public static string SocialShowAchievements = "SocialShowAchievements";

        public static string RateDontAsk = "RateDontAsk";
        public static string RateOk = "RateOk";
        public static string RateLater = "RateLater";

        public static string HintUsed = "HintUsed";
        public static string ShowLevels = "ShowLevels";
        public static string ShowBoxes = "ShowBoxes";

        public static string LevelPassed = "LevelPassed";

        public static string BoxUnlocked = "BoxUnlocked";

        public static string NoAdsClicked = "NoAdsClicked";
        public static string Exception = "Exception";
        public static string NoAdsSuccess = "NoAdsSuccess";
        public static string PerLevelAd = "PerLevelAd";
    }
}
