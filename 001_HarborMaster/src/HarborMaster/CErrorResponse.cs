/*
 * Carries a failed backend call as a CAsyncResponse with a negative error code and optional text.
 * The first block lists codes -1 to -35 and the internal block lists -50 to -73, and
 * GetErrorCodeLocaId turns a code into a localization id.
 */
namespace HarborMaster
{
	public class CErrorResponse : CAsyncResponse
	{
		public const string NAME = "ErrorResponse";

		/* Error Codes */
		public const int ERR_GENERAL = -1;
		public const int ERR_SOLLAFEN = -2;
		public const int ERR_DATABASE = -3;
		public const int ERR_SEQUENCE = -4;
		public const int ERR_DOUBLE_LOGIN = -5;
		public const int ERR_PURCHASE_DONE = -6;
		public const int ERR_BLOCKED_TEMPORARY = -7;
		public const int ERR_BLOCKED_PERMANENTLY = -8;
		public const int ERR_BLOCKED_PURCHASE = -9;
		public const int ERR_LOCALUSER_NOT_FOUND = -10;

		public const int ERR_ERR_INVALID_ID = -11;
		public const int ERR_INVALID_PORTAL_ID = -12;
		public const int ERR_ALREADY_FRIENDED = -13;
		public const int ERR_ALREADY_SENT = -14;
		public const int ERR_ALREADY_RECEIVED = -15;
		public const int ERR_ALREADY_REJECTED = -16;
		public const int ERR_ALREADY_GOTREJECTED = -17;
		public const int ERR_WAIT_UNTIL_NEXT_REQUEST = -18;
		public const int ERR_NOT_ON_FRIENDLIST = -19;
		public const int ERR_SELF_INVITE = -20;
		public const int ERR_LOCKED_REQUEST = -21;
		public const int ERR_LOCAL_FRIENDLIST_IS_FULL = -22;
		public const int ERR_TARGET_FRIENDLIST_IS_FULL = -23;
		public const int ERR_INVITE_MAIL_NOT_SENT = -24;
		
		public const int ERR_MAINENANCE_MODE = -30;
		public const int ERR_CHEAT = -31;
		public const int ERR_SESSION = -32;
		public const int ERR_VERSION = -33;
		public const int ERR_DATABASE_CONSISTENCY = -34;
		public const int ERR_GAME_DATA_CONSISTENCY = -35;


		/* Internal Error Codes */

		public const int ERR_CONNECTION = -50;
		public const int ERR_SOLLAFEN_LOGIN = -52;
		public const int ERR_SOLLAFEN_REGISTER = -53;
		public const int ERR_SOLLAFEN_LINKING = -54;
		public const int ERR_SOLLAFEN_LINKING_ALREADY_EXISTS = -55;

		public const int ERR_EXTERNAL_INTERFACE = -60;

		public const int ERR_UNEXPECTED_RESPONSE = -70;
		public const int ERR_PARSING_RESPONSE = -71;
		public const int ERR_RESPONSE_CHECKSUM = -72;
		public const int ERR_RESPONSE_SEQUENCE = -73;

		public int errorCode;
		/// <summary>
		/// Null when the single-argument constructor is used, and ToString then prints nothing
		/// after the ErrorText label.
		/// </summary>
		public string errorText;

		public CErrorResponse(int _errorCode)
			: base(CErrorResponse.NAME)
		{
			this.errorCode = _errorCode;
		}

		public CErrorResponse(int _errorCode, string _errorText)
			: base(CErrorResponse.NAME)
		{
			this.errorCode = _errorCode;
			this.errorText = _errorText;
		}

		/// <summary>
		/// Maps a code to 11300 plus its absolute value, with ERR_CHEAT reported as ERR_GENERAL:
		/// ERR_DATABASE (-3) gives 11303, and ERR_CHEAT (-31) gives 11301. A positive code would
		/// give an id below 11300.
		/// </summary>
		public int GetErrorCodeLocaId()
		{
			int errorCode1 = this.errorCode;
			if(this.errorCode == ERR_CHEAT)
			{
				errorCode1 = ERR_GENERAL;
			}

			return 11300 + errorCode1 * -1;
		}

		public override string ToString()
		{
			return "ErrorResponse: " +
				   "ErrorCode " + this.errorCode + " " +
				   "ErrorText: " + this.errorText;
		}
	}
}
