/*
 * Keeps the active WebRequest objects and advances them each time OnUpdate is called. Requests may
 * enqueue callbacks into a shared queue, which runs after every request has been updated, and
 * finished requests are dropped afterwards.
 */
using System;
using System.Collections.Generic;
using Utils;

namespace GameLogic {

	public class WebManager {
		private readonly LogMessager LogMessager;
		private readonly List<WebRequest> WebRequestList = new List<WebRequest>();

		public WebManager(LogMessager logMessager) {
			this.LogMessager = logMessager;
		}

		public void Request(string url, Dictionary<string, string> paramList, WebRequestType requestType, Action<string, bool> onReceiveAction) {
			var webRequest = new WebRequest(url, paramList, requestType, LogMessager, onReceiveAction);
			WebRequestList.Add(webRequest);
		}

		public void OnUpdate() {
			Queue<Action> queue = null;
			foreach (var webRequest in WebRequestList) {
				webRequest.OnUpdate(ref queue);
			}
			if (queue != null) {
				foreach (var action in queue)
					action();
			}
			// Removal runs after the callbacks, so a request added from a callback is kept but not
			// updated until the next OnUpdate.
			WebRequestList.RemoveAll(webRequest => webRequest.IsDone);
		}
	}
}
