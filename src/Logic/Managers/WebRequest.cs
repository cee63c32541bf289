/*
 * Wraps one Unity WWW request, sent either as a POST form or as a GET query string, and reports
 * its outcome through a callback. The owner calls OnUpdate repeatedly. Once the request finishes,
 * or five seconds have passed since construction, the result and success flag are logged and the
 * callback is put on the caller's queue rather than run. IsDone is then set.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Utils;

namespace GameLogic {

	public class WebRequest {
		private readonly WWW Request;
		private readonly Action<string, bool> OnReceiveAction;
		private readonly LogMessager LogMessager;
		private DateTime SendTime;

		public WebRequest(string url, Dictionary<string, string> paramList, WebRequestType requestType, LogMessager logMessager, Action<string, bool> onReceiveAction) {
			this.SendTime = DateTime.Now;
			this.LogMessager = logMessager;
			if (requestType == WebRequestType.Post) {
				string message = url + "\n";
				var wwwForm = new WWWForm();
				foreach (var param in paramList) {
					wwwForm.AddField(param.Key, param.Value);
					message += param.Key + "=" + param.Value + "\n";
				}
				logMessager.Log(LogMessageType.WebManager, "send POST:", message);
				Request = new WWW(url, wwwForm);
			} else {
				var first = true;
				// GET parameters are escaped and joined with '&'. For example, {a: "x y", b: "1"}
				// gives url?a=x%20y&b=1, and an empty list leaves a trailing '?'.
				url += "?";
				foreach (var param in paramList) {
					if (!first)
						url += "&";
					url += Uri.EscapeDataString(param.Key) + "=" + Uri.EscapeDataString(param.Value);
					first = false;
				}
				Request = new WWW(url);
				logMessager.Log(LogMessageType.WebManager, "send GET:", url);
			}
			OnReceiveAction = onReceiveAction;
		}

		public bool IsDone { get; private set; }

		public void OnUpdate(ref Queue<Action> queue) {
			var isTimeOver = (DateTime.Now - SendTime).TotalSeconds > 5;
			// A timeout takes precedence over a finished request: if both hold, the message is
			// "Time is over" and ok is false.
			if (Request.isDone || isTimeOver) {
				var onReceiveAction = OnReceiveAction;
				var result = Request.text;
				var ok = true;
				if (isTimeOver) {
					result = "Time is over";
					ok = false;
				} else if (Request.error != null) {
					result = Request.error;
					ok = false;
				}
				// The queue is passed by ref, so a queue created here reaches the caller.
				if (queue == null)
					queue = new Queue<Action>();
				if (ok)
					LogMessager.Log(LogMessageType.WebManager, "reseive ok:", result);
				else
					LogMessager.Log(LogMessageType.WebManager, "reseive error:", result);
				queue.Enqueue(() => {
					onReceiveAction(result, ok);
				});
				// The caller must stop calling OnUpdate once IsDone is true, because OnUpdate
				// itself does not check it.
				IsDone = true;
			}
		}
	}
}
