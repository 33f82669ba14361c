using System;

namespace BeldaLor.Infrastructure.SMSEncoderDecoder
{
	/// <summary>
	/// A message read from the modem.
	/// </summary>
	public class SMS
	{
		private string number = string.Empty;
		private string message = string.Empty;

		/// <summary>
		/// The sender's number of a received message.
		/// </summary>
		public string Destination_Number_Or_Source_Number
		{
			get { return number; }
			set { number = value; }
		}

		/// <summary>
		/// The text of the message.
		/// </summary>
		public string Message
		{
			get { return message; }
			set { message = value; }
		}
	}//end of class
}//end of namespace
