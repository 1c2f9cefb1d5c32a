/*
 * Connects the Tapjoy offer wall on Android to the game's currency and statistics. init stores the
 * log and subscribes to the earned-points event before starting the SDK. Earned amounts arrive as
 * strings, are parsed, added to Souls, and reported to listeners and statistics. isShowed decides
 * from the remote config and the player's counters whether the offer wall should be offered.
 */
using System;
using UnityEngine;

public static class TapJoy
{
  public static Action<int> onSoulsEarned;

  private static ILog _log { get; set; }
  private static IPandaSerializationAggregator _serializationAggregator { get; set; }

  /// <summary>
  /// Must run before any earned-points event arrives, since the handlers use _log.
  /// </summary>
  public static void init(BuildConfiguration buildConfig, ILog log, DefaultPandaSerializationAggregatorFactory serializationAggregator)
  {
    _log = log;
    _serializationAggregator = serializationAggregator.create();
    TapjoyAndroidManager.earnedTapPointsEvent += earnedPoints;
    TapjoyAndroid.init(buildConfig.tapJoyAppId, buildConfig.tapJoyKey);
  }

  private static void earnedPointsInt(int points)
  {
    _log.Log("Earned points: " + points);

    // Each earning increments OfferShowed, which isShowed reads to hide offers when
    // tapjoyShowTwice is off.
    StatisticsController.instance.addOtherCounter(StatisticsController.Counters.OfferShowed, 1);

    StatisticsController.instance.Souls += points;
    if (onSoulsEarned != null) onSoulsEarned(points);

    StatEvent e = new StatEvent("advert.tapjoy.earned", StatisticsController.instance.LevelsOpenCount(), "", "", "", "", points, false);
    Stat.instance.sendEvent(e);
  }

  private static void earnedPoints(string obj)
  {
    _log.Log("Earned points str: " + obj);
    int p = 0;
    // A string that fails to parse leaves p at 0, so the earning is still logged, counted and
    // reported with zero points.
    int.TryParse(obj, out p);
    earnedPointsInt(p);
  }

  public static void openOffers()
  {    
    TapjoyAndroid.showOffers();    
    StatEvent e = new StatEvent("advert.tapjoy.show", StatisticsController.instance.LevelsOpenCount(), "", "", "", "", 0, false);
    Stat.instance.sendEvent(e);
  }

  public static void getPoints()
  {
    TapjoyAndroid.getTapPoints();
  }

  /// <summary>
  /// Reports through the callback because the config arrives via the loader. Each path calls
  /// onCheckComplete once, passing true only if every check passes.
  /// </summary>
  public static void isShowed(Action<bool> onCheckComplete)
  {
    ServicesConfigLoader configM = TheGame.remoteConfigLoader;
    configM.getConfig(delegate(ServicesConfig config) {
      if (config == null) { onCheckComplete(false); return; }
      if (!config.tapjoyShow) { onCheckComplete(false); return; }

      if (StatisticsController.instance.getCounterValue(StatisticsController.Counters.InappCount) > 0 && !config.tapjoyShowForPaying)
      {
        onCheckComplete(false);
        return;
      }

      if (StatisticsController.instance.getCounterValue(StatisticsController.Counters.OfferShowed) > 0 && !config.tapjoyShowTwice)
      {
        onCheckComplete(false);
        return;
      }

      if (config.tapjoyShowMinLevel > StatisticsController.instance.LevelsOpenCount())
      {
        onCheckComplete(false);
        return;
      }
      onCheckComplete(true);
    });
  }
}
