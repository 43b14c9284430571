using System.IO;
using System;
using System.Xml;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.Web;

namespace Online
{
	/// <summary>
	/// *** ASYNCRONOUS ***.  Post a high score.
	/// </summary>
	public class PostHighScore : Transaction
	{
		public string m_name;
		public int m_level;
		public float m_time;
		public string m_lang;

		private Response m_response;

		public Response response
		{
			get
			{
				if ( !completed )
					throw ( new Exception( "Attempt to get PostHighScore response when it's not completed" ) );

				return m_response;
			}

		}

		// Construct the transaction.  Caller should then call submit on the Online Manager.
		public PostHighScore( string name, int level, float time, string lang )
		{
			m_name = name;
			m_level = level;
			m_time = time;
			m_lang = lang;
		}


		protected override string service
		{
			get
			{
				return "add_score.php";
			}
		}

		protected override string postVars
		{
			get
			{
				// Only the name is URL-encoded, since it is free text; lang is sent as given. time
				// is formatted with the invariant culture, so its decimal separator is always a dot.
				return String.Format( System.Globalization.CultureInfo.InvariantCulture, "name={0}&level={1}&time={2}&id={3}&lang={4}", HttpUtility.UrlEncode( m_name ), m_level, m_time, OnlineManager.instance.device_id, m_lang );
			}
		}


		// Called when online manager gets a response back from the server.
		protected sealed override void OnConcluded()
		{
			System.Console.Write( "post OnConcluded \n" );

			XmlSerializer serializer = new XmlSerializer( typeof( Response ) );
			using ( XmlReader reader = XmlReader.Create( new StringReader( responseString ) ) )
			{
				try
				{
					m_response = ( Response ) serializer.Deserialize( reader );

					// Same handling as GetScoresAroundMe: parse first, then map a non-OK result
					// onto Errors.
					if ( m_response.result != ( int ) Errors.OK )
						handleError( ( Errors ) m_response.result, m_response.error );
				}
				catch ( Exception e )
				{
					// Any parse failure is reported as UNKNOWN rather than thrown to the caller.
					handleError( Errors.UNKNOWN, String.Format( "Exception: {0} fired in PostHighScore::OnConcluded.  Message {1}", e.ToString(), e.Message ) );
				}
			}
		}

		/// <summary>
		/// Root element must be "response"; unlisted elements in the reply are ignored.
		/// </summary>
		[XmlType( "response" )]
		public class Response
		{
			public int result;
			public string error;
			public int sid;
			public List<highscore> topscores;
			public highscore player;
			public string motd;
		}
	}
}
