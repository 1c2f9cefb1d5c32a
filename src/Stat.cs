using System;
using System.Collections.Generic;
using System.Globalization;

/// <summary>
/// Sends analytics events to the game server's stat address (BuildConfiguration.pandaStatSite, a
/// full URL) through TheGame.httpClient: one form-encoded POST per event with the fields project,
/// event, level, param1 to param4, value, flag and device. The answer is not read. Without a stat
/// address the events are dropped.
/// </summary>
public class Stat
{
	private static Stat instance_;
	public static Stat instance
	{
		get
		{
			if (instance_ == null)
			{
				instance_ = new Stat();
			}
			return instance_;
		}
	}

	private List<StatEvent> delayedEvents_ = new List<StatEvent>();

	private Stat()
	{
	}

	public void sendEvent(StatEvent e)
	{
		string site = TheGame.buildConfiguration.pandaStatSite;
		if (String.IsNullOrEmpty(site))
		{
			return;
		}

		var request = new AsyncHttpRequest(AsyncHttpRequest.Method.POST, site);
		request.body = makeBody(e);

		if (e.sendAsynth)
		{
			TheGame.httpClient.asyncSend(request);
		}
		else
		{
			TheGame.httpClient.send(request);
		}
	}

	/// <summary>
	/// Keeps the event until sendDelayedEvents, which the game calls when a level is won, lost,
	/// restarted or left.
	/// </summary>
	public void sendEventWithDelay(StatEvent e)
	{
		delayedEvents_.Add(e);
	}

	public void sendDelayedEvents()
	{
		List<StatEvent> events = delayedEvents_;
		delayedEvents_ = new List<StatEvent>();

		foreach (var e in events)
		{
			sendEvent(e);
		}
	}

	private string makeBody(StatEvent e)
	{
		Fields fields = new Fields();
		fields.Add("project", TheGame.buildConfiguration.pandaStatProject);
		fields.Add("event", e.eventName);
		fields.Add("level", e.level.ToString(CultureInfo.InvariantCulture));
		fields.Add("param1", toText(e.param1));
		fields.Add("param2", toText(e.param2));
		fields.Add("param3", toText(e.param3));
		fields.Add("param4", toText(e.param4));
		fields.Add("value", e.value.ToString(CultureInfo.InvariantCulture));
		fields.Add("flag", e.flag ? "1" : "0");
		fields.Add("device", TheGame.platformStuff.getDeviceId());

		var pairs = fields.ToArray();
		string[] encodedPairs = new string[pairs.Length];
		for (int i = 0; i < pairs.Length; i++)
		{
			encodedPairs[i] = Uri.EscapeDataString(pairs[i].Key) + "=" + Uri.EscapeDataString(pairs[i].Value ?? string.Empty);
		}
		return string.Join("&", encodedPairs);
	}

	/// <summary>
	/// A missing parameter is sent empty; numbers are written with a dot as decimal separator.
	/// </summary>
	private static string toText(object param)
	{
		return param == null ? string.Empty : Convert.ToString(param, CultureInfo.InvariantCulture);
	}
}
