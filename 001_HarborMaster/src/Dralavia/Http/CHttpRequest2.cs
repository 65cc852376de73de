using System;
using UnityEngine;


// =============================================================================
namespace Dralavia.Http {
	public class CHttpRequest2 {

	    /// <summary>
	    /// Shared by all instances and read and incremented by both constructors.
	    /// </summary>
	    public static Int64 nextUID = 0;
		public Int64        uid;

		// =========================================================================
		public enum EState
		{
			NotStarted,
			InProgress,
			Error,
			ErrorFatal,
			Done,
			Aborted,
		};

		// =========================================================================
		public CHttpRequest2(string _Url, Action <CHttpRequest2> _Callback)
		{
		    uid = nextUID;
		    nextUID++;
			m_Callback = _Callback;
			m_Url = _Url;
		}

		public CHttpRequest2(string _Url, Action <CHttpRequest2> _Callback, object _UserData)
		{
		    uid = nextUID;
		    nextUID++;
			m_Callback = _Callback;
			m_Url = _Url;
			m_UserData = _UserData;
		}

		// =========================================================================
		public int RetryCount {
			get { return m_RetryCount; }
			set { m_RetryCount = value; }
		}

		public int WarnWhenNumRetriesLeft {
			get { return m_WarnWhenNumRetriesLeft; }
			set { m_WarnWhenNumRetriesLeft = value; }
		}

		public Action<CHttpRequest2> CallbackRetryWarn {
			get { return m_CallbackRetryWarn; }
			set { m_CallbackRetryWarn = value; }
		}

		public String url { get { return m_Url; } }

		public WWWForm form
        {
            get { return m_form; }
            set { m_form = value; }
		}

		public WWW www { get { return m_WWW; } }

		/* Duration of time the request is currently taking.
	 * Can be interpreted as time spend so far for the request (if not done yet),
	 * or total time the request had spend if it has finished.
	 */
		public TimeSpan duration { get { return m_duration; } }

		// =========================================================================
		internal void BeginRequest()
		{
		    CDralaviaDebug.Log( "CHttpRequest2 [" + uid + "]: Begin: " + m_Url );

			// The previous attempt's WWW is disposed before a retry creates a new one.
			if ( m_WWW != null )
				m_WWW.Dispose();

			// With a form the WWW posts the form body; without one it is a plain GET.
			m_WWW = ( m_form == null ) ? new WWW( m_Url ) : new WWW( m_Url, m_form );
			m_bTimeout = false;
			m_startTime = DateTime.UtcNow;
			m_duration = TimeSpan.Zero;
			m_eState = EState.InProgress;
		}

		// =========================================================================
		internal EState Update()
		{
			// An Error returned by the previous poll is restarted here, so each retry begins on
			// the poll after the failure was reported.
			if ( m_eState == EState.NotStarted || m_eState == EState.Error ) {
				BeginRequest();
			}

			if ( m_eState == EState.InProgress ) {
				m_duration = ( DateTime.UtcNow - m_startTime );
				// While DebugSimulateLoseResponses is set, finished responses are ignored, so the
				// request always ends up on the timeout path.
				if ( m_WWW.isDone && !CHttpRequestManager2.DebugSimulateLoseResponses ) {
					if ( !string.IsNullOrEmpty( m_WWW.error ) ) {
						m_eState = EState.Error;
						CDralaviaDebug.LogError( "CHttpRequest2 [" + uid + "]: Fatal: " + m_WWW.error );
					}
					else {
						m_eState = EState.Done;
					}
				}
				else if ( m_duration.TotalSeconds > CHttpRequestManager2.REQUEST_TIMEOUT ) {
                    CDralaviaDebug.LogError("CHttpRequest2 [" + uid + "]: Timeout");
					m_bTimeout = true;
					m_eState = EState.Error;
				}

				if ( m_eState == EState.Error ) {
					// One attempt is consumed per failure. Example: RetryCount 2 goes 1, 0, -1, so
					// the third failure is fatal and three attempts were made.
					if ( ( --m_RetryCount ) < 0 ) {
						m_eState = EState.ErrorFatal;
						// ErrorFatal is final, because Update only acts on NotStarted, Error and
						// InProgress.
						CDralaviaDebug.LogError( "CHttpRequest2 [" + uid + "]: Fatal: " + m_WWW.error );
					}
				}
			}

			return m_eState;
		}

		// =========================================================================
		public void Abort()
		{
			// Nulling the callbacks and user data drops their references; any code invoking them
			// afterwards finds null.
			m_eState = EState.Aborted;
			m_Callback = null;
			m_CallbackRetryWarn = null;
			m_UserData = null;

			if ( m_WWW != null )
				m_WWW.Dispose();
		}

		// =========================================================================
		public bool HasErrors()
		{
			// Timeout is checked first, because a timed-out WWW need not have an error string.
			if ( m_bTimeout ) {
				return true;
			}

			if ( m_WWW != null )
				return !string.IsNullOrEmpty( m_WWW.error );
			else
				return false;
		}

		public String GetError()
		{
			if ( m_bTimeout ) {
				return "Request Timeout";
			}

			if ( m_WWW != null )
				return m_WWW.error;
			else
				return String.Empty;
		}

	    // =========================================================================
		private EState m_eState = EState.NotStarted;

		private string m_Url;
		internal WWW m_WWW;
		private WWWForm m_form = null;

		internal Action <CHttpRequest2> m_Callback;
		internal Action <CHttpRequest2> m_CallbackRetryWarn;

		public object m_UserData = null;

		private DateTime m_startTime;
		private bool m_bTimeout = false;

		/// <summary>
		/// Each request starts with the manager's NUM_RETRIES budget, which RetryCount can change
		/// before or during polling.
		/// </summary>
		private int m_RetryCount = CHttpRequestManager2.NUM_RETRIES;
		private int m_WarnWhenNumRetriesLeft = -1;

		private TimeSpan m_duration = TimeSpan.Zero;
	}
}
