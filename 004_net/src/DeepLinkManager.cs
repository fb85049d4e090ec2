/*
 * Turns the deep-link URL from the injected analytics service into a path and a key-value map.
 * Url, Parameters and HasData only reflect a link after Parse runs, and each call replaces the
 * previous result.
 */
using UnityEngine;
using System.Collections.Generic;
using strange.extensions.injector.api;
using net.fendenor.ginrummy.analytics;

public class DeepLinkManager : IDeepLinkManager {
	private const string SCHEMA = "fendenor-ginrummyplus://";

	private Dictionary<string, string> parameters;
	private string url = string.Empty;

	public DeepLinkManager() {

	}

	[Inject]
	public IAnalyticsService analyticsService {
		get;
		set;
	}

	public string Url {
		get {
			return url;
		}
	}

	public Dictionary<string, string> Parameters {
		get {
			return parameters;
		}
	}

	public bool HasData {
		get {
			return url.Length > 0;
		}
	}

	public void Parse() {
		if (parameters == null) {
			parameters = new Dictionary<string, string>();
		} else {
			parameters.Clear();
		}

		// Removing the schema leaves, for example, "table?id=5", and the part before '?' becomes
		// Url.
		string originalUrl = analyticsService.GetDeepLinkUrl().Replace(SCHEMA, string.Empty);
		if (originalUrl.Contains("?")) {
			string[] split = originalUrl.Split('?');
			url = split[0];

			string[] paramsSplit = split[1].Split('&');
			for (int i = 0; i < paramsSplit.Length; i++) {
				string[] paramSplit = paramsSplit[i].Split('=');
				// Pieces without '=' are skipped, and for "k=v=w" only "v" is stored.
				if (paramSplit.Length >= 2) {
					parameters.Add(paramSplit[0], paramSplit[1]);
				}
			}
		} else {
			url = originalUrl;
		}
	}
}
