/*
 * Static tuning values and key names read elsewhere: timings, game length, training ball count,
 * scoring thresholds, analytics id and version.
 */
using UnityEngine;
using System;

public class Settings
{
    /// <summary>
    /// Parsed once when the class is first used.
    /// </summary>
    public static DateTime DateEvent = DateTime.Parse("2017-02-28");

    public static float DurationBeforeNewBall = 1.5f;
    public static float PageFadeDuration = 0.3f;
    public static float PictoDuration = 1f;

    public static string KeyUserProgression = "UserProgression";
    public static string KeyUserMaturite = "UserMaturite";
    public static string KeyUserPerformance = "UserPerformance";
    public static string KeyUserEtudeDeCas = "UserEtudeDeCas";
    public static float GameDuration = 60f;

    public static int TrainingBalls = 3;

    /// <summary>
    /// 0.5 means one launch every two seconds.
    /// </summary>
    public static float LaunchCountPerSecondForBestMaturite = 0.5f;
    /// <summary>
    /// One successful launch in three.
    /// </summary>
    public static float LaunchSucessRatioForBestPerformance = 0.333333333333f;

    public static string GoogleAnalitycsID = "YOUR_GOOGLE_ANALYTICS_ID";

    public static string AppVersion = "1.0";
}
