/*
 * Runs each server request as a small state machine: issue builds a GET address from the server
 * URL, a service page and the subclass's query string, and thread-pool callbacks read the reply
 * into a string. Those callbacks only move the state forward to a concluded value. The activity
 * manager polls concluded and needRetry from the game thread. It then calls HandleConcluded, which
 * lets the subclass parse the XML reply, and HandleComplete, which raises the events. Errors from
 * any stage pass through handleError, which chooses between a retry and a final error, and the
 * subclasses turn a nonzero result in a reply into an error code the same way.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading;
using System.IO;

namespace Online
{
	//COMMON DEFINITIONS
	public class OnlineDefinitions
	{
		/// <summary>
		/// Appended to OnlineManager.server_url with no separator added, then followed by '?' and
		/// the query string.
		/// </summary>
		public const string SERVICE_REGISTER = "register.php";
		public const string SERVICE_SIGN_IN = "signin.php";
	    public const string SERVICE_GET_SCORES = "get_scores.php";
		public const string SERVICE_GET_SCORES_AROUND = "around_me.php";
	    public const string SERVICE_POST_SCORE = "add_score.php";
		/// <summary>
		/// Counts every failed attempt, including the first: with 2, one retryable error leads to
		/// one more attempt, and a second error ends the transaction.
		/// </summary>
		public static int MAX_RETRIES = 2;
		public static string SAVE_FILE = "/Documents/online.xml";
	}

	//BASE TRANSACTION CLASS
	public abstract class Transaction
	{
		/// <summary>
		/// Static and shared by every transaction; issue reads it on each attempt, and
		/// OnlineManager lowers it after a failed sign-in, which then applies to all later
		/// requests.
		/// </summary>
		public static int TRANSACTION_TIMEOUT_MS = 20000;
		/// <summary>
		/// Size of each asynchronous stream read; longer replies arrive over several reads that
		/// read_complete appends together.
		/// </summary>
		const int MAX_READ_SIZE = 1024;

		~Transaction()
		{
			
		}
		
		/// <summary>
		/// The order matters: RETRY sits below ISSUED so issue accepts a retried transaction, and
		/// every value from CONCLUDED onward counts as concluded for the polling code.
		/// </summary>
		public enum State
		{
			INITIALISED,		//Initial state, just some variables set up
			RETRY,				//Previous transaction attempt failed but has been requested to Retry
			ISSUED,				//The Request object is built, and despatched to the server
			READING,			//The Reply object is being read from the stream
			CONCLUDED,			//The Request and Reply has completed, and the response has been formed
			CONCLUDED_ERROR,	//The Request and Reply object has completed, but with an error
			CONCLUDED_RETRY,	//Ths transaction needs to be retried
			COMPLETE,			//The transaction and associated events have all successfully completed
			ERROR				//The transaction and associated events have all concluded, but there was an error
		};

		/// <summary>
		/// Written from thread-pool callbacks and read by the polling Update on the game thread.
		/// </summary>
		State m_state = State.INITIALISED;
		/// <summary>
		/// Never reset, so the count carries across every attempt of this transaction.
		/// </summary>
		int m_retries = 0;
		WebClient m_client = null;

		Errors m_error = Errors.OK;
		/// <summary>
		/// The request still waiting for its response headers; cleared when the response callback
		/// or the timeout runs.
		/// </summary>
		HttpWebRequest current_request = null;
		
		/// <summary>
		/// Raised by HandleComplete: OnCompleteEvent first, then the success or error event chosen
		/// by errorCode.
		/// </summary>
		public event EventHandler OnCompleteEvent;
		public event EventHandler OnErrorEvent;
		public event EventHandler OnSuccessEvent;


		public Transaction()
		{
		}
		internal void retry(float seconds)
		{
			m_state = State.RETRY;
			issue();
		}
		public void abort()
		{
		}

		//Accessors called from create online manager
		internal bool concluded { get { return m_state >= State.CONCLUDED; } }
		/// <summary>
		/// Only CONCLUDED_RETRY reaches the activity manager's check, since that check tests
		/// concluded first and RETRY sorts below CONCLUDED.
		/// </summary>
		internal bool needRetry { get { return (m_state == State.CONCLUDED_RETRY || m_state == State.RETRY); } }

		//Exposed accessors for use of the responding item
		public bool completed { get { return m_state >= State.COMPLETE;} }
		/// <summary>
		/// True only in COMPLETE, so a transaction still in CONCLUDED reads false until
		/// HandleConcluded has moved it on.
		/// </summary>
		public bool succeeded
		{
			get
			{
				if (!concluded)
					throw(new Exception("Succeeded tested before transaction concluded"));
				return (m_state == State.COMPLETE);
			}
		}

		byte[] m_readBuffer = new byte[MAX_READ_SIZE];
		string m_responseString = String.Empty;
		/// <summary>
		/// Guarded by concluded rather than completed, so OnConcluded can read it while the state
		/// is still CONCLUDED.
		/// </summary>
		public string responseString
		{
			get
			{
				if (!concluded)
					throw(new Exception("Attempt to read reponse before it's concluded"));
				return m_responseString;
			}
		}

		//Error codes
		public Errors errorCode { get { return m_error; } }

		
		/// <summary>
		/// Called by the activity manager after HandleConcluded; choosing by errorCode means an
		/// error recorded by handleError, including one raised in OnConcluded, fires OnErrorEvent.
		/// </summary>
		internal void HandleComplete()
		{
			if (OnCompleteEvent != null) OnCompleteEvent(this, EventArgs.Empty);
			if ((errorCode == Errors.OK) && OnSuccessEvent != null) OnSuccessEvent(this, EventArgs.Empty);
			if ((errorCode != Errors.OK) && OnErrorEvent != null) OnErrorEvent(this, EventArgs.Empty);
		}
		/// <summary>
		/// OnConcluded may call handleError, which turns CONCLUDED into CONCLUDED_ERROR or
		/// CONCLUDED_RETRY before the switch below maps it.
		/// </summary>
		internal void HandleConcluded()
		{
			//If an error has occurred and a retry request has not been made, this is the last time this function will be called before transaction ends
			if(m_state == State.CONCLUDED)
			{
				OnConcluded();
			}


			// Maps CONCLUDED to COMPLETE, CONCLUDED_ERROR to ERROR and CONCLUDED_RETRY back to
			// RETRY; other states are left unchanged.
			switch(m_state)
			{
				case State.CONCLUDED: m_state = State.COMPLETE; break;
				case State.CONCLUDED_ERROR: m_state = State.ERROR; break;
				case State.CONCLUDED_RETRY: m_state = State.RETRY; break;
				
			};
				
		}
		
		internal bool issued { get { return m_state >= State.ISSUED;} }
		/// <summary>
		/// Resetting these first means a retried attempt starts with no stale error and no
		/// half-read reply from the last one.
		/// </summary>
		internal void issue()
		{
			//Clear the error state and any partial reply for trasnactions which are failing
			m_error = Errors.OK;
			m_responseString = String.Empty;

			//Check for disable first and return if it is disabled
			if (!OnlineManager.instance.enabled)
			{
				// The request is never sent; DISABLED is not retryable, so the state goes straight
				// to CONCLUDED_ERROR and the activity manager finishes it on its next Update.
				handleError(Errors.DISABLED, "Online Disabled");
				return;
			}

			if(String.IsNullOrEmpty(OnlineManager.instance.server_url))
				throw(new InvalidOperationException("Attempt to issue a transaction, before the server's open"));
			// issued is true from ISSUED upward, so this also throws for a concluded transaction
			// that was not moved back to RETRY.
			if(issued)
				throw(new InvalidOperationException("Attempt to issue a transaction that is alrady issued"));
			
			
			try
			{
				Console.WriteLine(string.Format("Issue: {0} '{1}'", GetType().Name, service + "?" + postVars));
				// A GetScores with level 3, offset 0 and count 10 gives
				// get_scores.php?level=3&offset=0&count=10&id= followed by the device ID;
				// GetNewDeviceID gives register.php? with an empty query.
				string uri = OnlineManager.instance.server_url + service + "?" + postVars;
				HttpWebRequest request = (HttpWebRequest)WebRequest.Create(uri);
				request.KeepAlive = false;

				if (current_request != null)
				{
					current_request.Abort();
					current_request = null;
				}

				current_request = request;
				// Set before BeginGetResponse, because the callback can run on another thread and
				// move the state to READING or an error state before this method returns.
				m_state = State.ISSUED;
				IAsyncResult ar = request.BeginGetResponse(new AsyncCallback(transaction_completed), request);
				// The handle is signalled when the response arrives; if that takes longer than
				// TRANSACTION_TIMEOUT_MS, request_timeout_callback runs once with timedOut true.
				// The body reads that follow are not covered by this timer.
				ThreadPool.RegisterWaitForSingleObject(ar.AsyncWaitHandle, request_timeout_callback, request, TRANSACTION_TIMEOUT_MS, true);
				
			}
			catch (Exception e)
			{
				handleError(Errors.UNKNOWN, string.Format("Exception {1} Occurred in Transaction.issue.  Message {0}", e.Message, e.ToString()));
			}
		}

		internal void do_abort()
		{
			if (m_state == State.ISSUED)
			{
				if (current_request != null)
				{
					current_request.Abort();
					current_request = null;
				}
			}
		}

		/// <summary>
		/// Runs on a thread-pool thread when the headers arrive or the request fails or is aborted;
		/// success starts the chained body reads, and failure goes to handleError.
		/// </summary>
		void transaction_completed(IAsyncResult ar)
		{
			HttpWebRequest request = (HttpWebRequest)ar.AsyncState;
			current_request = null;

			try
			{
				HttpWebResponse response = (HttpWebResponse)request.EndGetResponse(ar);
				
				// EndGetResponse raises WebException for error statuses such as 404, so this
				// branch only sees other non-200 replies.
				if (response.StatusCode != HttpStatusCode.OK)
				{
					response.Close();
					handleError(Errors.HTTP_ERROR, string.Format("Server returned: {0}", response.StatusCode.ToString()));
					return;
				}
				
				//Get the stream, ready to begin reading it
				Stream stream = response.GetResponseStream();
				m_state = State.READING;
				stream.BeginRead(m_readBuffer, 0, MAX_READ_SIZE, new AsyncCallback(read_complete), stream);
			}
			catch (WebException we)
			{
				handleError(Errors.UNKNOWN, string.Format("WebException Occurred in on_transaction_completed.  Message {0}, Status {1}", we.Message, we.Status));
			}
			catch (Exception e)
			{
				handleError(Errors.UNKNOWN, string.Format("Exception {1} Occurred in on_transaction_completed.  Message {0}", e.Message, e.ToString()));
			}
		}
		
		/// <summary>
		/// A zero-byte read marks the end of the reply. For example, a 2500-byte reply could arrive
		/// as 1024, 1024 and 452 bytes, then 0.
		/// </summary>
		void read_complete(IAsyncResult ar)
		{
			Stream stream = (Stream)ar.AsyncState;
			try
			{
				int bytesRead = stream.EndRead(ar);
				if(bytesRead > 0)
				{
					// ASCII decoding turns any byte above 127 into '?', so non-ASCII reply text
					// does not survive.
					m_responseString += System.Text.Encoding.ASCII.GetString(m_readBuffer, 0, bytesRead);
					stream.BeginRead(m_readBuffer, 0, MAX_READ_SIZE, new AsyncCallback(read_complete), stream);
				}
				else 
				{
					stream.Close();
					// The only place CONCLUDED is set; from here the polling Update can hand the
					// reply to OnConcluded.
					m_state = State.CONCLUDED;
					Console.WriteLine(string.Format("Concluded: {0} '{1}'", GetType().Name, service + "?" + postVars));
				}
			}
			catch (Exception e)
			{
				if (e is WebException)
				{
					WebException we = (WebException)e;
					handleError(Errors.UNKNOWN, string.Format("WebException Occurred in on_read_complete.  Message {0}, Status {1}", we.Message, we.Status));
				}
				else
					handleError(Errors.UNKNOWN, string.Format("Exception {1} Occurred in on_read_complete.  Message {0}", e.Message, e.ToString()));
				stream.Close();
			}
		}
		
		// Abort the request if the timer fires.
		void request_timeout_callback(object state, bool timedOut)
		{
			// The thread pool calls this once, with timedOut false when the response came in time,
			// and then nothing is done.
			if (timedOut)
			{
				if (current_request != null)
					current_request = null;

				HttpWebRequest request = (HttpWebRequest)state;
				if(request != null)
					request.Abort();
					
				handleError(Errors.TIMEOUT, "Timed out waiting for response");
			}
		}

		void stream_timeout_callback(object state, bool timedOut)
		{
			if (timedOut)
			{
				Stream stream = (Stream)state;
				if(stream != null)
					stream.Close();
					
				handleError(Errors.TIMEOUT, "Timed out waiting for stream");
			}
		}
		
		
		/// <summary>
		/// Keeps only the first error of an attempt: once the state is CONCLUDED_ERROR or
		/// CONCLUDED_RETRY, later errors are only logged.
		/// </summary>
		protected void handleError(Errors errCode, string message)
		{
			if (m_state != State.CONCLUDED_ERROR && m_state != State.CONCLUDED_RETRY)
			{
				//Set the error code in this object
				m_error = errCode;

				//Do we retry this transaction, in the case of an error
				Console.WriteLine(string.Format("Transaction Error: {0} '{1}' - {2} - {3}\n", GetType().Name, service + "?" + postVars, errCode.ToString(), message));
				bool retry = true;	
				switch (errCode)
				{
					// These codes are final outcomes, so they end the transaction at once without
					// using up a retry.
					case Errors.DISABLED:
					case Errors.PROFANITY_DETECTED:
					case Errors.BANNED:
					case Errors.NOT_FOUND:
					case Errors.INVALID_DEVICEID:
						retry = false;
						break;
				}
				if (retry)
				{
					// With MAX_RETRIES 2: the first retryable error makes m_retries 1, below 2, so
					// CONCLUDED_RETRY; the second makes it 2, so CONCLUDED_ERROR.
					m_retries++;	
					if (m_retries >= OnlineDefinitions.MAX_RETRIES)
						retry = false;
					if (retry) Console.Write(string.Format("Retrying Transaction: {0}\n", m_retries));
				}
				if (retry)
				{
					m_state = State.CONCLUDED_RETRY;
				}
				else
				{
					m_state = State.CONCLUDED_ERROR;
				}
			}
			else
			{
				Console.WriteLine(string.Format("Transaction Error (ignored): {0} '{1}' - {2} - {3}\n", GetType().Name, service + "?" + postVars, errCode.ToString(), message));
			}
		}
		
		/// <summary>
		/// The page name and query string go into both the request and the log lines; OnConcluded
		/// parses responseString while the state is CONCLUDED.
		/// </summary>
		abstract protected string service { get;}
		abstract protected string postVars { get; }
		abstract protected void OnConcluded();
	}


	//GET NEW DEVICE ID TRANSACTION
	public class GetNewDeviceID : Transaction
	{
		protected override string service { get { return OnlineDefinitions.SERVICE_REGISTER; } }
		protected override string postVars { get { return ""; } }

		/// <summary>
		/// Result 0 stores the new ID; any other value is cast to Errors and passed to handleError,
		/// which marks the transaction as failed or due for a retry.
		/// </summary>
		protected sealed override void OnConcluded()
		{
			//Interpret the XML response
			System.Xml.Serialization.XmlSerializer ser = new System.Xml.Serialization.XmlSerializer(typeof(response));
			
			try
			{
				using (System.Xml.XmlReader xmlStream = System.Xml.XmlReader.Create(new StringReader(responseString)))
				{
					response reply = (response)ser.Deserialize(xmlStream);
					if (reply.result == 0)
					{
						device_ID = reply.deviceID;
					}
					else
						handleError((Errors)reply.result, reply.error);
				}
			}
			catch (Exception e)
			{
				// Malformed or unexpected XML becomes UNKNOWN, which handleError treats as
				// retryable.
				handleError(Errors.UNKNOWN, string.Format("Exception: {0} fired in GetNewDeviceID::OnConcluded.  Message {1}", e.ToString(), e.Message));
			}
		}
		
		/// <summary>
		/// Stays empty unless a reply with result 0 was parsed.
		/// </summary>
		string device_ID = string.Empty;
		public string deviceID { get { return device_ID; } }
		
		public class response
		{
			public int result;
			public string deviceID;
			public string error;
		}
	}

	//SIGN IN TRANSACTION
	public class SignIn : Transaction
	{
		/// <summary>
		/// Set only when the server answers with the INVALID_DEVICEID code; the getter needs the
		/// state to be COMPLETE or ERROR.
		/// </summary>
		bool m_invalidDevice = false;
		public bool invalidDevice 
		{
			get {
				if(!completed)
					throw(new Exception("Attempt to read invalidDevice before transaction completed"));
				return m_invalidDevice;
			}
		}
		bool m_banned = false;
		public bool banned { get { return m_banned;}}
		string m_deviceID = String.Empty;
		public SignIn(string deviceID)
		{
			m_deviceID = deviceID;
		}

		protected override string service { get { return OnlineDefinitions.SERVICE_SIGN_IN; } }		
		protected override string postVars { get { return String.Format("id={0}", m_deviceID); } }
		
		protected sealed override void OnConcluded()
		{
			//Interpret the XML response
			System.Xml.Serialization.XmlSerializer ser = new System.Xml.Serialization.XmlSerializer(typeof(response));
			
			try
			{
				using (System.Xml.XmlReader xmlStream = System.Xml.XmlReader.Create(new StringReader(responseString)))
				{
					response reply = (response)ser.Deserialize(xmlStream);
					// Read before the result check, so the ban flag is kept even for a failed
					// sign-in; a reply without the element leaves it at 0.
					m_banned = reply.banned != 0;
					if (reply.result != 0)
					{
						handleError((Errors)reply.result, reply.error);
						
						// INVALID_DEVICEID is not retryable, so this sign-in ends in ERROR with
						// the flag set.
						if (reply.result == (int)Errors.INVALID_DEVICEID)
							m_invalidDevice = true;
					}
				}
			}
			catch (Exception e)
			{
				handleError(Errors.UNKNOWN, string.Format("Exception: {0} fired in SignIn::OnConcluded.  Message {1}", e.ToString(), e.Message));
			}
		}

		
		public class response
		{
			public int result;
			public string error;
			public string msg;
			public int banned = 0;
		}
	}

	//GET SCORES TRANSACTION
	public class GetScores : Transaction
	{
	    int m_levelNo;
	    int m_first;
	    int m_count;
		Response m_response;

	    public GetScores(int levelNo, int first, int count)
	    {
	        m_levelNo = levelNo;
	        m_first = first;
	        m_count = count;
	    }
		public int levelNo { get { return m_levelNo; } }
		public int first { get { return m_first; } }
		public int count { get { return m_count; } }
		/// <summary>
		/// Readable in COMPLETE or ERROR; after an error it may be null or a reply whose result
		/// holds the error code.
		/// </summary>
		public Response response 
		{
			get
			{
				if (!completed)
					throw(new Exception("Attempt to access GetScores.response when it's not complete"));
				return m_response;
			}
		}

		protected override string service { get { return OnlineDefinitions.SERVICE_GET_SCORES; } }
		/// <summary>
		/// Built on every issue, so each attempt carries the manager's device ID as it is at that
		/// moment.
		/// </summary>
		protected override string postVars { get { return String.Format("level={0}&offset={1}&count={2}&id={3}", m_levelNo, m_first, m_count, OnlineManager.instance.device_id); } }
		
		protected sealed override void OnConcluded()
		{
			//Interpret the XML response
			System.Xml.Serialization.XmlSerializer ser = new System.Xml.Serialization.XmlSerializer(typeof(Response));
						
			try
			{
				using (System.Xml.XmlReader xmlStream = System.Xml.XmlReader.Create(new StringReader(responseString)))
				{
					m_response = (Response)ser.Deserialize(xmlStream);
					if (m_response.result != 0)
						handleError((Errors)m_response.result, m_response.error);
				}
			}
			catch (Exception e)
			{
				handleError(Errors.UNKNOWN, string.Format("Exception: {0} fired in GetScores::OnConcluded.  Message {1}", e.ToString(), e.Message));
			}
		}
		
		/// <summary>
		/// Maps this class to the XML name response, the same name the other reply classes take
		/// from their own class names.
		/// </summary>
		[System.Xml.Serialization.XmlTypeAttribute("response")]
		public class Response
		{
			public int result;
			public string error;
			public List<highscore> highscores;
		}
	}

}
