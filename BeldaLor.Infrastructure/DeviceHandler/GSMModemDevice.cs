using System;
using System.Collections;
using System.IO.Ports;
using System.Text;
using BeldaLor.Infrastructure.SMSEncoderDecoder;

namespace BeldaLor.Infrastructure.DeviceHandler
{
	/// <summary>
	/// A GSM modem on a serial port, spoken to with the AT commands of GSM 07.05 in PDU mode.
	/// </summary>
	public class GSMModemDevice : IDisposable
	{
		private const int CommandTimeout = 3000;
		private const int SendTimeout = 60000;	// the network may take this long to take a message

		private SerialPort port;
		private bool autoDeleteRead;
		private bool connected;

		/// <summary>
		/// Opens the port and sets the modem up; when the port can't be opened or the modem does not answer, the device is not connected.
		/// </summary>
		public GSMModemDevice(bool autoDeleteRead, string portName, int dataBits, MessageStoreMemory storage)
		{
			this.autoDeleteRead = autoDeleteRead;
			try
			{
				port = new SerialPort(portName);
				port.DataBits = dataBits;
				port.Open();
				Execute("AT\r", CommandTimeout);
				Execute("AT+CMGF=0\r", CommandTimeout);	// PDU mode
				Execute("AT+CPMS=\"ME\"\r", CommandTimeout);	// ModemStorage: the modem's own memory
				connected = true;
			}
			catch (Exception)
			{
				DisconnectDevice();
			}
		}

		public bool IsConnected()
		{
			return connected && port.IsOpen;
		}

		public void DisconnectDevice()
		{
			connected = false;
			if (port != null && port.IsOpen)
				port.Close();
		}

		public void Dispose()
		{
			DisconnectDevice();
			if (port != null)
				port.Dispose();
		}

		/// <summary>
		/// Sends a text message as an SMS-SUBMIT PDU; storeId is the message reference the modem answers with.
		/// </summary>
		public void SendSMSInPDUFormat(string message, SendSMSOptions options, string cellNumber, int messageReference, out int storeId)
		{
			string pdu = PDUEncoderDecoder.EncodeSubmit(cellNumber, message, messageReference);
			Execute("AT+CMGS=" + (pdu.Length / 2 - 1) + "\r", CommandTimeout);	// the length leaves out the SMSC octet
			string response = Execute(pdu + "\x1A", SendTimeout);
			int start = response.IndexOf("+CMGS:") + 6;
			storeId = int.Parse(response.Substring(start, response.IndexOf('\r', start) - start).Trim());
		}

		/// <summary>
		/// The received messages in the store, deleted once read when the device was made with autoDeleteRead.
		/// </summary>
		public ArrayList ReadMessagesFromDevice(MessageReadOption option)
		{
			ArrayList messages = new ArrayList();
			string[] lines = Execute("AT+CMGL=" + (int)option + "\r", CommandTimeout).Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
			for (int i = 0; i + 1 < lines.Length; i++)
			{
				if (!lines[i].StartsWith("+CMGL:"))
					continue;
				string[] fields = lines[i].Substring(6).Split(',');
				if (fields[1].Trim() == "0" || fields[1].Trim() == "1")	// received unread or read
				{
					messages.Add(PDUEncoderDecoder.DecodeDeliver(lines[i + 1]));
					if (autoDeleteRead)
						Execute("AT+CMGD=" + fields[0].Trim() + "\r", CommandTimeout);
				}
			}
			return messages;
		}

		/// <summary>
		/// Writes a command and returns what the modem answers up to its final result: OK, or the "> " prompt; an error throws with the modem's text.
		/// </summary>
		private string Execute(string command, int timeout)
		{
			port.ReadTimeout = timeout;
			port.Write(command);
			StringBuilder response = new StringBuilder();
			int lineStart = 0;
			while (true)
			{
				char c = (char)port.ReadChar();
				response.Append(c);
				if (c == ' ' && response.Length == lineStart + 2 && response[lineStart] == '>')
					return response.ToString();
				if (c != '\n')
					continue;
				string line = response.ToString(lineStart, response.Length - lineStart).Trim();
				lineStart = response.Length;
				if (line == "OK")
					return response.ToString();
				if (line == "ERROR" || line.StartsWith("+CMS ERROR") || line.StartsWith("+CME ERROR"))
					throw new Exception(line);
			}
		}
	}//end of class
}//end of namespace
