/// <summary>
/// Holds tuning values for the character, level generation, obstacles, collectibles and timing in
/// one class, mostly as constants; the two static fields can be changed at run time.
/// </summary>
public class GameConstants
{
    //character constants
    public const float PBCharAngleScreenTop = 1500f;

    public const float PBCharAngleScreenBottom = -1150f;
    public const float PBCharAngleMax = 60f;
    public const float PBCharAngleMaxAtHighest = 15f;

    public const float PBCharAngleSmoothSlow = 2.5f;
    public const float PBCharAngleSmoothMid = 5F;
    public const float PBCharAngleSmoothFast = 7.5F;
    public const float PBCharAngleSmoothVeryFast = 10f;

    public const float PBCharAngleFastBreak = 3f;
    public const float PBCharAngleFastBreakButtom = 15f;

    public const float PBCharMaxPosX = 4f;
    public const float PBCharMinPosX = 0F;
    public const float PBCharMaxPosY = 5.3f;
    public const float PBCharMinPosY = -6f;

    public const float PBCharStartSpeed = 17f;
    public const float PBCharIOSStartSpeed = 17f;
    public const float PBCharMaxSpeedStory = 20f;
    public const float PBCharMaxSpeedFlyer = 90f;

    public static float PBCharAngleSmooth = 2.2f;
    public static float PBCharSpeedFactor = 0.03f; // how fast does the speed increase?


    /// <summary>
    /// Adds 0.03 * 0.01 = 0.0003 speed per pickup in story mode; endless mode uses the slightly
    /// larger 0.000325.
    /// </summary>
    public const float SpeedUpWithDandelion = 0.03f * 0.01f; // how much pick ups in speed does the character gain
    public const float EndlessSpeedUpWithDandelion = 0.000325f; // how much pick ups in speed does the character gain

    // level generation
    public const float ObstaclesDistBetweenSpawn = 18f;
    public const float DandelionsDistInGroupe = 5f;

    public const float SpawnRateModifier = 0.002f;

    // obstacle constants
    public const float ObstaclesMinY = -5f;
    /// <summary>
    /// ObstacleObject.Init and the default GetMinY/GetMaxY use these as the obstacles' y range.
    /// </summary>
    public const float ObstaclesMaxY = +5f;

    // collectible constants
    public const int CollectibleSinusMinLength = 8;
    public const int CollectibleSinusMaxLength = 14;

    public const int CollectibleLineMinLength = 3;
    public const int CollectibleLineMaxLength = 8;

    public const int CollectibleZigZagMinHeight = 1;
    public const int CollectibleZigZagMaxHeight = 5;

    public const int CollectibleGroupMinLength = 1;
    public const int CollectibleGroupMaxLength = 4;

    public const float GameOverSecToShow = 3;

    /// <summary>
    /// The chance per frame that BackgroundController.RandomHill spawns a new hill, checked only
    /// after the previous hill has passed x = 0.
    /// </summary>
    public const float RandomHillChance = 0.002f;

    public const string iOS_leaderboard = "Highscore.Pusteblume.2017";
}
