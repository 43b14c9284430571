/*
 * Keeps a single process-wide manager that owns the transaction queue and tracks sign-in; the
 * instance property creates it on first use, and the constructor throws if a second one is made.
 * Connect loads the saved device ID and queues either a sign-in or a request for a new ID. Update
 * must run every frame to drive the queue. Handle_Transaction_Complete turns finished transactions
 * into the signed_in, signing_in and failed_signed_in flags.
 */
using System;

namespace Online
{
	public class OnlineManager
	{
		//If we don't tick at least once over these time periods, then we are assuming the game has gone to the background
		const long TICK_VALID_TIME_MS = 200;
		const int SANITY_PAUSE_RESET_FRAMES = 60;	//Pause 60 frames, and then reset tick
		
		public event EventHandler all_transactions_complete_handler;
		private static OnlineManager _instance;

	    public static OnlineManager instance
	    {
	        get
	        {
				// The constructor stores itself in _instance, so the result of new is not needed
				// here.
				if (_instance == null)
	            	new OnlineManager();
	            return _instance;
	        }
	    }
		
		private OnlineActivityManager activity_manager;
		
		System.Diagnostics.Stopwatch	m_tickWatch = System.Diagnostics.Stopwatch.StartNew();
		long							m_lastTick;
		int 							m_sanityTicks = 0;
		

		bool _enabled = false;
	    public bool enabled
	    {
	        get { return _enabled; }
	        set { _enabled = value; }
	    }

		string _server_url = null;
		public string server_url
		{
			get { return _server_url; }
			set { _server_url = value; }
		}
		
		string _device_id;
		public string device_id
		{
			get { return _device_id; }
			private set { _device_id = value; }
		}
		
		bool _signing_in = false;
		public bool signing_in
		{
			get { return _signing_in; }
			private set { _signing_in = value; }
		}
		
		bool _signed_in = false;
		public bool signed_in
		{
			get { return _signed_in; }
			private set { _signed_in = value; }
		}
		
		bool _failed_signed_in = false;
		public bool failed_signed_in
		{
			get { return _failed_signed_in; }
			private set { _failed_signed_in = value; }
		}
		
		public OnlineManager()
		{
			if (_instance == null)
	        {
	            _instance = this;
	        }
	        else
	        {
	            throw new Exception("There is already an OnlineManager Instance");
	        }
			Init();
		}
		
		void Init()
		{
			_enabled = true;
			
			activity_manager = new OnlineActivityManager();
			activity_manager.transaction_complete_handler += Handle_Transaction_Complete;
			activity_manager.all_transactions_complete_handler += Handle_All_Transactions_Complete;
			activity_manager.Init();
		}

		void Handle_All_Transactions_Complete(object sender, EventArgs e)
		{
			if(all_transactions_complete_handler != null)  all_transactions_complete_handler(this, null);
		}
		
		public void Update()
		{
			//Obtain tick elapse
			long	currentMs = m_tickWatch.ElapsedMilliseconds;
			long	elapsed = currentMs - m_lastTick;
			m_lastTick = currentMs;
			// A gap of 200 ms or more since the last call, or a countdown still running, counts as
			// paused; the first call measures from construction, when the stopwatch started.
			bool	paused = elapsed >= TICK_VALID_TIME_MS || m_sanityTicks != 0;
			
			if(!paused)
			{
				activity_manager.Update();				
			}
			else
			{
				//Force 60 frame gap between sanity checks to allow the rest of the game to return
				if(m_sanityTicks > 0)
				{
					m_sanityTicks--;
				}
				else
				{
					Console.WriteLine("Sanity Pause");
					m_sanityTicks = SANITY_PAUSE_RESET_FRAMES;
				}
			}			
		}

		public void Connect(string server)
		{
			server_url = server;
			Load_Device_ID();
			signing_in = true;
			signed_in = false;
		
			// With no saved ID the server is asked for a new one; either request is pushed to the
			// front of the queue.
			if (string.IsNullOrEmpty(device_id))
			{
				GetNewDeviceID transaction = new GetNewDeviceID();
				activity_manager.Add_Transaction(transaction, true);
			}
			else
			{
				SignIn signin = new SignIn(device_id);
				activity_manager.Add_Transaction(signin, true);
			}
		
		}

		public void Add_Transaction(Transaction transaction, bool push_in = false)
		{
			// Transactions added while disabled are dropped without being queued or failed.
			if (enabled)
			{
				activity_manager.Add_Transaction(transaction, push_in);
			}
		}

		public void Kill_All_Transactions()
		{
			activity_manager.Kill_All_Transactions();
		}

		void Load_Device_ID()
		{
			// ReadXml gives null when the file is missing or unreadable, which leaves device_id as
			// it was.
			Settings.SaveData save_data = Settings.ReadXml();
			if (save_data != null)
				device_id = save_data.deviceID;
		}
		
		void New_Device_ID(string id)
		{
			Console.WriteLine("new device id : {0}", id);
			device_id = id;
			// Saved so the next Connect signs in with this ID instead of registering again.
			Settings.WriteXml(id);
			Signin_Success();
		}
		
		void Signin_Result(SignIn signin)
		{
			if (signin.invalidDevice)
			{
				device_id = null;
				Console.WriteLine("rejected device id, get a new one");
				GetNewDeviceID transaction = new GetNewDeviceID();
				activity_manager.Add_Transaction(transaction, true);
			}
			else
			{
				Signin_Success();
			}

		}
		
		void Signin_Success()
		{
			signed_in = true;
			signing_in = false;
			failed_signed_in = false;
			Console.WriteLine("signed in, id {0}", device_id);
		}

		void Signin_Error()
		{
			signed_in = false;
			signing_in = false;
			failed_signed_in = true;
			// The timeout is static, so after this every later transaction gives up after 50 ms
			// instead of 20 seconds.
			Transaction.TRANSACTION_TIMEOUT_MS = 50;
			Console.WriteLine("signed failed, :(");
		}

		/// <summary>
		/// Runs from the activity manager's Update after HandleConcluded, so succeeded no longer
		/// throws; only GetNewDeviceID and SignIn results change the sign-in flags.
		/// </summary>
		void Handle_Transaction_Complete(object sender, TransactionCompletedEventArgs args)
		{
			Transaction txn = args.transaction;
			if (txn.succeeded)
			{
				if(txn is GetNewDeviceID)
				{
					New_Device_ID(((GetNewDeviceID)args.transaction).deviceID);
				}
				else if(txn is SignIn)
				{
					Signin_Result((SignIn)txn);
				}
				
			}
			else
			{
				if(txn is GetNewDeviceID)
				{
					Signin_Error();
				}
				else if(txn is SignIn)
				{
					// A sign-in that failed for any reason other than a timeout falls back to
					// registering a new device ID; a timeout ends signing in as failed.
					if(txn.errorCode != Errors.TIMEOUT)
					{
						GetNewDeviceID transaction = new GetNewDeviceID();
						Add_Transaction(transaction, true);
					}
					else
					{
						Signin_Error();
					}
				}
			}
		}
		
		public bool busy
		{
			get { return activity_manager.busy; }
		}

	}
}
