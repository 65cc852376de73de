/*
 * Collects log entries and posts them in one batch to loggingServiceURL through
 * CHttpRequestManager2 once PUSH_INTERVAL_SECONDS have passed; the timer counts down only while
 * Started is true. AddLogEntry keeps the queue short and free of repeats by refusing a new entry
 * when MAX_QUEUE_LENGTH entries are waiting or when an entry with the same data hash is already
 * queued. It switches itself off after MAX_LOGS_UNTIL_DEACTIVATION accepted entries, and nothing
 * in this class switches it back on. Each push sends the JSON array as a form field together with
 * an MD5 checksum field.
 */
using Dralavia.Http;
using HarborMaster;
using SimpleJSON;
using System;
using System.Collections.Generic;
using UnityEngine;
namespace Dralavia.Logging
{
	public class CHTTPLogManager : CDralaviaManagerBase
	{
		public const string NAME = "CHTTPLogManager";
		public const float PUSH_INTERVAL_SECONDS = 5f;
		public const int MAX_QUEUE_LENGTH = 5;
		public const int MAX_LOGS_UNTIL_DEACTIVATION = 20;
		private static CHTTPLogManager s_Instance;
		public string loggingServiceURL;
		public bool Started;
		private int m_loggedEntriesTotal;
		private bool m_bEnabled = true;
		private Queue<CHTTPLogEntry> m_logEntries = new Queue<CHTTPLogEntry>();
		private float m_secondsUntilNextPush = PUSH_INTERVAL_SECONDS;
		public static CHTTPLogManager Instance
		{
			get
			{
				return CHTTPLogManager.s_Instance;
			}
		}
		protected override void OnAddManager()
		{
			base.OnAddManager();
			CHTTPLogManager.s_Instance = this;
		}
		protected override void OnRemoveManager()
		{
			base.OnRemoveManager();
			CHTTPLogManager.s_Instance = null;
		}
		public void AddLogEntry(CHTTPLogEntry _entry)
		{
			if (!this.m_bEnabled)
			{
				return;
			}
			if (this.m_logEntries.Count >= MAX_QUEUE_LENGTH)
			{
				return;
			}
			_entry.CalculateHash();
			CHTTPLogEntry[] array = this.m_logEntries.ToArray();
			for (int i = 0; i < array.Length; i++)
			{
				CHTTPLogEntry cHTTPLogEntry = array[i];
				if (cHTTPLogEntry.logDataHash == _entry.logDataHash)
				{
					return;
				}
			}
			this.m_logEntries.Enqueue(_entry);
			// Only accepted entries count. With the limit of 20, the twentieth accepted entry is
			// still queued and every later call returns at once.
			this.m_loggedEntriesTotal++;
			if (this.m_loggedEntriesTotal >= MAX_LOGS_UNTIL_DEACTIVATION)
			{
				this.m_bEnabled = false;
			}
		}
		protected override void OnUpdateManager(float aTimeElapsed)
		{
			base.OnUpdateManager(aTimeElapsed);
			if (!this.Started)
			{
				return;
			}
			this.m_secondsUntilNextPush -= aTimeElapsed;
			if (this.m_secondsUntilNextPush < 0f)
			{
				this.PushLogEntries();
			}
		}
		public void PushLogEntries()
		{
			// The timer restarts even when nothing is sent. If the request manager or the URL is
			// missing, the entries stay queued for the next push.
			this.m_secondsUntilNextPush = PUSH_INTERVAL_SECONDS;
			if (this.m_logEntries.Count == 0)
			{
				return;
			}
			if (CHttpRequestManager2.Instance == null)
			{
				return;
			}
			if (this.loggingServiceURL == null)
			{
				return;
			}
			JSONArray jSONArray = new JSONArray();
			while (this.m_logEntries.Count > 0)
			{
				CHTTPLogEntry cHTTPLogEntry = this.m_logEntries.Dequeue();
				jSONArray.Add(cHTTPLogEntry.Serialize());
			}
			string text = jSONArray.ToString();
			// The checksum is the MD5 of the message text joined with CMiscUtils.Calculate of the
			// manager's name.
			string value = CMiscUtils.MD5(text + CMiscUtils.Calculate("CHTTPLogManager"));
			WWWForm wWWForm = new WWWForm();
			wWWForm.AddField("msg", text);
			wWWForm.AddField("sum", value);
			CHttpRequest2 cHttpRequest = new CHttpRequest2(this.loggingServiceURL, new Action<CHttpRequest2>(this.OnRequestDone));
			cHttpRequest.form = wWWForm;
			CHttpRequestManager2.Instance.AddRequest(cHttpRequest);
		}
		public void OnRequestDone(CHttpRequest2 _request)
		{
		}
	}
}
