/*
 * Requests leaderboard entries centred on this device's score for one level and parses the
 * server's XML reply. The constructor stores level, offset and count, service names the endpoint,
 * and postVars builds the form body. OnConcluded deserialises responseString into m_response and
 * reports any non-OK result through handleError. Reading response before completion throws.
 */
using System.IO;
using System;
using System.Xml;
using System.Xml.Serialization;
using System.Collections.Generic;

namespace Online
{
	[System.Serializable]
	public struct highscore
	{
		public int rank;
		public string name;
		/// <summary>
		/// The reply's time element is read into score.
		/// </summary>
		[XmlElement( "time" ) ]
		public int score;
		public bool isPlayer;
	}


	/// <summary>
	/// *** ASYNCRONOUS ***.  Get scores centered around player.
	/// </summary>
	public class GetScoresAroundMe : Transaction
	{
		private int m_levelNo;
		private int m_offset;
		private int m_count;

		private Response m_response;

		public int levelNo { get { return m_levelNo; } }
		public int offset { get { return m_offset; } }
		public int count { get { return m_count; } }

		public Response response
		{
			get
			{
				if ( !completed )
					throw ( new Exception( "Attempt to access GetScoresAroundMe.response when it's not complete" ) );

				return m_response;
			}
		}

		// Construct the transaction.  Caller should then call submit on the Online Manager.
		public GetScoresAroundMe( int levelNo, int offset, int count )
		{
			m_levelNo = levelNo;
			m_offset = offset;
			m_count = count;
		}

		protected override string service
		{
			get
			{
				return "around_me.php";
			}
		}

		protected override string postVars
		{
			get
			{
				return String.Format( "level={0}&offset={1}&count={2}&id={3}", m_levelNo, m_offset, m_count, OnlineManager.instance.device_id );
			}
		}

		// Called when online manager gets a response back from the server.
		protected sealed override void OnConcluded()
		{
			XmlSerializer serializer = new XmlSerializer( typeof( Response ) );
			using ( XmlReader reader = XmlReader.Create( new StringReader( responseString ) ) )
			{
				try
				{
					m_response = ( Response ) serializer.Deserialize( reader );

					// A nonzero result is cast to Errors even if no member matches it, and
					// m_response stays set so callers can still inspect it.
					if ( m_response.result != ( int ) Errors.OK )
						handleError( ( Errors ) m_response.result, m_response.error );
				}
				catch ( Exception e )
				{
					// Malformed XML or any other failure is reported as UNKNOWN, and m_response
					// may then be null.
					handleError( Errors.UNKNOWN, String.Format( "Exception: {0} fired in GetScoresAroundMe::OnConcluded.  Message {1}", e.ToString(), e.Message ) );
				}
			}
		}

		/// <summary>
		/// Matches the reply's root element name.
		/// </summary>
		[XmlType( "response" )]
		public class Response
		{
			public int result;
			public string error;
			public List<highscore> highscores;
		}

	}

}
