namespace Online
{
	/// <summary>
	/// All the error codes that can be passed out of online leaderboard servcies.
	/// </summary>
	public enum Errors
	{
		// Local Errors (looks like HTTP errors)
		DISABLED = -666,
		/// <summary>
		/// Negative codes come from the client itself; positive ones are sent by the server in
		/// result. The server's result value is cast to this enum unchecked.
		/// </summary>
		TIMEOUT = -3,
		HTTP_ERROR = -2,
		UNKNOWN = -1,
		OK = 0,
		INVALID_DEVICEID = 201,
		NO_PROFANITY_RESPONSE = 400,
		INVALID_PROFANITY_RESPONSE = 401,
		PROFANITY_DETECTED = 402,
		BAD_SCORE_INSERT = 500,
		BAD_SCORE_NAME = 501,
		BANNED = 503,
		NOT_FOUND = 504,
		NO_LONGER_PRESENT = 505,
		UNABLE_TO_QUERY_DB = 600,
		UNABLE_TO_INSERT_DB = 601,
		UNABLE_TO_UPDATE_DB = 602,
	}
}
