/*
 * Checks GSMModemDevice against a ModemStandIn on a pseudo-terminal. The tests cover connecting
 * and disconnecting, and failing to connect to a port that takes input but never answers or does
 * not exist. They also cover sending PDUs, which the ModemStandIn's log records, and reading an
 * inbox seeded with three SMS-DELIVER PDUs. Each test makes its own ModemStandIn, so no logs or
 * inboxes are shared.
 */
using System.Collections;
using System.Diagnostics;
using System.IO;
using BeldaLor.Infrastructure.DeviceHandler;
using BeldaLor.Infrastructure.SMSEncoderDecoder;
using Xunit;

namespace BeldaLor.Tests
{
	public class DeviceTests
	{
		// "hellohello" from 27838890001 (GSM 03.40 SMS-DELIVER example), and "Hi €" in UCS2 from +5550100200
		private const string HelloDeliver = "07917283010010F5040BC87238880900F10000993092516195800AE8329BFD4697D9EC37";
		private const string UcsDeliver = "0791448720003023040C915505012000000008992030317000400800480069002020AC";
		// "world", part 2 of 2 of a concatenated message from 27838890001: a user data header, then the text
		private const string PartDeliver = "07917283010010F5440BC87238880900F10000993092516195800C0500032A0202EE6F399B0C";

		[Fact]
		public void ConnectsToAModemThatAnswers()
		{
			using (ModemStandIn modem = new ModemStandIn())
			using (GSMModemDevice device = new GSMModemDevice(false, modem.Port, 8, MessageStoreMemory.ModemStorage))
			{
				Assert.True(device.IsConnected());
				device.DisconnectDevice();
				Assert.False(device.IsConnected());
			}
		}

		[Fact]
		public void IsNotConnectedWhenNothingAnswers()
		{
			string port = Path.Combine(Path.GetTempPath(), "silent-pty");
			// socat links a pty at this path to a process that swallows all input, so the device
			// can open the port but gets no reply; socat must be on the PATH.
			Process silent = Process.Start("socat", "PTY,link=" + port + ",raw,echo=0 SYSTEM:\"cat >/dev/null\"");
			try
			{
				// socat makes the link asynchronously, so this waits up to five seconds (50 × 100
				// ms) for it to appear.
				for (int i = 0; i < 50 && !File.Exists(port); i++)
					System.Threading.Thread.Sleep(100);
				using (GSMModemDevice device = new GSMModemDevice(false, port, 8, MessageStoreMemory.ModemStorage))
					Assert.False(device.IsConnected());
			}
			finally
			{
				// Killed in finally so that socat does not outlive a failed assertion.
				silent.Kill();
			}
			using (GSMModemDevice device = new GSMModemDevice(false, "/dev/no-such-port", 8, MessageStoreMemory.ModemStorage))
				Assert.False(device.IsConnected());
		}

		[Fact]
		public void SendsOneMessageToEachNumber()
		{
			using (ModemStandIn modem = new ModemStandIn())
			using (GSMModemDevice device = new GSMModemDevice(false, modem.Port, 8, MessageStoreMemory.ModemStorage))
			{
				int first, second;
				device.SendSMSInPDUFormat("hellohello", SendSMSOptions.DoNotSaveSentMessages, "+46708251358", 0, out first);
				device.SendSMSInPDUFormat("hellohello", SendSMSOptions.DoNotSaveSentMessages, "5550100200", 0, out second);
				// The two sends are expected to report references 1 and then 2.
				Assert.Equal(new int[] { 1, 2 }, new int[] { first, second });
				// The two PDUs differ only in the address field, because the first number has a +
				// and the second does not.
				Assert.Equal(new string[] {
					"0011000B916407281553F80000AA0AE8329BFD4697D9EC37",
					"0011000A8155050120000000AA0AE8329BFD4697D9EC37" }, modem.Sent());
			}
		}

		[Fact]
		public void ReadsTheInboxAndDeletesWhatItRead()
		{
			using (ModemStandIn modem = new ModemStandIn(HelloDeliver, UcsDeliver, PartDeliver))
			using (GSMModemDevice device = new GSMModemDevice(true, modem.Port, 8, MessageStoreMemory.ModemStorage))
			{
				ArrayList messages = device.ReadMessagesFromDevice(MessageReadOption.ReadAll);
				Assert.Equal(3, messages.Count);
				Assert.Equal("27838890001", ((SMS)messages[0]).Destination_Number_Or_Source_Number);
				Assert.Equal("hellohello", ((SMS)messages[0]).Message);
				Assert.Equal("+555010020000", ((SMS)messages[1]).Destination_Number_Or_Source_Number);
				Assert.Equal("Hi €", ((SMS)messages[1]).Message);
				// The third PDU has a user data header, so this checks that the header septets are
				// skipped.
				Assert.Equal("world", ((SMS)messages[2]).Message);
				Assert.Empty(device.ReadMessagesFromDevice(MessageReadOption.ReadAll));
			}
		}
	}
}
