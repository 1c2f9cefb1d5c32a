/*
 * Gates and plays Vungle video ads on Android. init starts the SDK and asks the remote loader for
 * the services config, and play re-checks that config, the player's statistics and ad availability
 * before showing an ad. For each shown ad, a short-lived handler subscribes to Vungle's static
 * events and forwards the ad's start and end to the caller's callbacks. Each successful play
 * records its time and sends a statistics event.
 */
using System;
using UnityEngine;

public class EDVungleManager
{
  /// <summary>
  /// Bridges Vungle's static events to per-play callbacks. The constructor subscribes, so the
  /// instance stays reachable through those subscriptions until shutdown detaches it.
  /// </summary>
  class VungleManagerHandler
  {
    Action<VungleManagerHandler> _onDone;
    Action<VungleManagerHandler> _onAdStarted;

    public VungleManagerHandler(Action<VungleManagerHandler> onDone, Action<VungleManagerHandler> onAdStarted)
    {
      _onDone = onDone;
      _onAdStarted = onAdStarted;
      Vungle.onAdEndedEvent += handleOnAdEndedEvent;
      Vungle.onAdStartedEvent += handleOnAdStartedEvent;
      Vungle.onAdViewedEvent += handleOnAdViewedEvent;
      Vungle.onCachedAdAvailableEvent += handleOnCachedAdAvailableEvent;
    }

    public void shutdown()
    {
      Vungle.onAdEndedEvent -= handleOnAdEndedEvent;
      Vungle.onAdStartedEvent -= handleOnAdStartedEvent;
      Vungle.onAdViewedEvent -= handleOnAdViewedEvent;
      Vungle.onCachedAdAvailableEvent -= handleOnCachedAdAvailableEvent;
    }

    void handleOnCachedAdAvailableEvent()
    {
    }

    void handleOnAdViewedEvent(double timeWatched, double totalDuration)
    {
    }

    void handleOnAdStartedEvent()
    {
      if (_onAdStarted != null) _onAdStarted.Invoke(this);
    }

    /// <summary>
    /// Passes itself to the callback so the caller can shut down this exact instance.
    /// </summary>
    void handleOnAdEndedEvent()
    {
      if (_onDone != null) _onDone.Invoke(this);
    }  
  }

  BuildConfiguration _configuration;
  IServicesConfigLoader _remoteConfigLoader;
  ILog _log;
  ServicesConfig _config;
  IStatisticsController _statisticsController;
  

  public EDVungleManager(BuildConfiguration configuration, IServicesConfigLoader remoteConfigLoader, ILog log, IStatisticsController statisticsController)
  {
    _configuration = configuration;
    _remoteConfigLoader = remoteConfigLoader;
    _log = log;
    _statisticsController = statisticsController;
  }

  /// <summary>
  /// Loads the config only while none is cached. A null result leaves _config null, so the next
  /// init or play asks again.
  /// </summary>
  void updateConfig()
  {
    if (_config != null) return;
    _remoteConfigLoader.getConfig(delegate(ServicesConfig config) {
      _config = config;
      if (_config == null) {
        _log.Log("Vungle config is unavailable =(.");
      } else {
        _log.Log("Vungle config has just updated.");
      }
    });
  }

  public void init()
  {
    VungleAndroid.init(_configuration.bundle);
    _log.Log("Vungle initialized with app-id: " + _configuration.bundle);
    updateConfig();
  }

  /// <summary>
  /// Returns false without showing anything when any gate fails. The gates are checked in this
  /// order: config loaded, enabled, minimum level, paying users, time since last play and ad
  /// cached. True means displayAdvert was called.
  /// </summary>
  public bool play(Action onDone, Action onBegin = null)
  {
    // A config requested here is usable in this same call only if the loader runs its callback
    // before returning.
    updateConfig();

    if (_config == null) {
      _log.Log("Vungle: tryed to play adv, but config is not avaliable yet.");
      return false;
    }

    if (!_config.vungleShow)
    {
      _log.Log("Vungle: disabled in config.");
      return false;
    }

    // Example: vungleShowMinLevel 3 with 2 levels opened rejects the ad, while equal counts pass.
    if (_config.vungleShowMinLevel > _statisticsController.LevelsOpenCount())
    {
      _log.Log("Vungle: level is too small.");
      return false;
    }

    if (!_config.vungleShowForPaying && _statisticsController.inappsCount > 0) {
      _log.Log("Vungle: this user is too good for advs =).");
      return false;
    }

    if (_statisticsController.lastVunglePlay.HasValue) {
      TimeSpan ts = DateTime.UtcNow - _statisticsController.lastVunglePlay.Value;
      // Example: a vungleAdvPeriodMin of 30 with a last play 10 minutes ago gives 10 < 30, so no
      // ad is shown.
      if (ts.TotalMinutes < _config.vungleAdvPeriodMin)
      {
        _log.Log(string.Format("Vungle: will show adv in {0} min", ts.TotalMinutes));
        return false;
      }
    }

    if (!Vungle.isAdvertAvailable())
    {
      _log.Log("Vungle: adv is not avaliable yet.");
      return false;
    }

    _log.Log("Vungle: play!");

    // The handler is created before displayAdvert so its subscriptions exist when the start and
    // end events arrive. Only the end callback calls shutdown.
    new VungleManagerHandler(delegate(VungleManagerHandler h) {
      _log.Log("Vungle: played!");
      h.shutdown();
      onDone();
    }, delegate(VungleManagerHandler h) {
      _log.Log("Vungle: started!");
      if (onBegin != null) onBegin();
    });

    Vungle.displayAdvert(_config.vungleSkippable);
    // The time is stored when the ad is launched, so the period counts from the start of the last
    // shown ad.
    _statisticsController.lastVunglePlay = DateTime.UtcNow;
    StatEvent e = new StatEvent("advert.vungle", StatisticsController.instance.LevelsOpenCount(), "", "", "", "", 0, false);
    Stat.instance.sendEvent(e);
    return true;
  }
}
