using System;

namespace BeldaLor.Infrastructure.DeviceHandler
{
	/// <summary>
	/// Where the modem keeps its messages.
	/// </summary>
	public enum MessageStoreMemory
	{
		/// <summary>The modem's own memory ("ME").</summary>
		ModemStorage
	}

	/// <summary>
	/// How a message is sent.
	/// </summary>
	public enum SendSMSOptions
	{
		/// <summary>Sent directly with AT+CMGS, not written to the store.</summary>
		DoNotSaveSentMessages
	}

	/// <summary>
	/// Which messages are read from the store.
	/// </summary>
	public enum MessageReadOption
	{
		/// <summary>All messages (AT+CMGL=4).</summary>
		ReadAll = 4
	}
}//end of namespace
