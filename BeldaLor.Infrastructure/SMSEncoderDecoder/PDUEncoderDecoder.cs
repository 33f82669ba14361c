/*
 * Converts between text messages and the hex PDU strings a modem uses in PDU mode. EncodeSubmit
 * maps each character to septets through the two alphabet tables, packs them seven bits at a time
 * into octets, and frames them with the address and fixed header fields. DecodeDeliver walks the
 * header octets by their length fields to the sender and the user data, then reads UCS2 directly
 * or unpacks the septets and maps them back to characters. The constant tables are the only state,
 * and the encoder and decoder share them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace BeldaLor.Infrastructure.SMSEncoderDecoder
{
	/// <summary>
	/// Builds SMS-SUBMIT and reads SMS-DELIVER PDUs (GSM 03.40) in the GSM 7-bit default alphabet (GSM 03.38) or UCS2.
	/// </summary>
	public class PDUEncoderDecoder
	{
		// The default alphabet, indexed by septet; 0x1B (ESC) leads to a character of the extension table.
		private const string DefaultAlphabet = "@£$¥èéùìòÇ\nØø\rÅåΔ_ΦΓΛΩΠΨΣΘΞ\u001BÆæßÉ !\"#¤%&'()*+,-./0123456789:;<=>?¡ABCDEFGHIJKLMNOPQRSTUVWXYZÄÖÑÜ§¿abcdefghijklmnopqrstuvwxyzäöñüà";
		/// <summary>
		/// ExtensionCharacters and ExtensionSeptets are parallel: the character at index k is sent
		/// as ESC followed by the septet at index k, so both must keep the same length and order.
		/// </summary>
		private const string ExtensionCharacters = "^{}\\[~]|€";
		private static readonly byte[] ExtensionSeptets = { 0x14, 0x28, 0x29, 0x2F, 0x3C, 0x3D, 0x3E, 0x40, 0x65 };

		/// <summary>
		/// The SMS-SUBMIT PDU of a text message to a cell number, the SMSC left to the modem's setting.
		/// </summary>
		public static string EncodeSubmit(string cellNumber, string message, int messageReference)
		{
			byte[] septets = ToSeptets(message);
			StringBuilder pdu = new StringBuilder();
			pdu.Append("00");	// no SMSC: the modem's own
			pdu.Append("11");	// SMS-SUBMIT with a relative validity period
			// The cast keeps only the low eight bits, so 257 is sent as 01.
			pdu.Append(((byte)messageReference).ToString("X2"));	// 0 lets the modem choose
			pdu.Append(EncodeNumber(cellNumber.Trim()));
			pdu.Append("00");	// protocol identifier
			pdu.Append("00");	// data coding: 7-bit default alphabet
			pdu.Append("AA");	// valid for 4 days
			// The user data length counts septets, not characters, so each extension character
			// adds two.
			pdu.Append(septets.Length.ToString("X2"));
			pdu.Append(ToHex(Pack(septets)));
			return pdu.ToString();
		}

		/// <summary>
		/// The sender and text of an SMS-DELIVER PDU.
		/// </summary>
		public static SMS DecodeDeliver(string pdu)
		{
			byte[] octets = FromHex(pdu.Trim());
			// octets[0] is the SMSC field's length in octets; one more skips that length octet
			// itself and one more skips the first octet, leaving i on the sender's digit count.
			int i = octets[0] + 2;	// past the SMSC and the first octet
			int digits = octets[i];
			SMS sms = new SMS();
			// A type-of-address whose number type (bits 4 to 6) is 1 marks an international
			// number, which gets a leading +.
			sms.Destination_Number_Or_Source_Number = ((octets[i + 1] & 0x70) == 0x10 ? "+" : "") + DecodeNumber(octets, i + 2, digits);
			// Skips the digit count, the type octet and the digits, which take two per octet: 11
			// digits take 6 octets.
			i += 2 + (digits + 1) / 2;
			int dataCoding = octets[i + 1];
			i += 9;	// past the protocol identifier, data coding and time stamp
			// Bit 0x40 of the first octet flags a header; the header's own first octet gives its
			// length, so the header takes that length plus one octets.
			int header = (octets[octets[0] + 1] & 0x40) != 0 ? octets[i + 1] + 1 : 0;	// a user data header, as a part of a concatenated message has, is skipped
			// Bits 2 and 3 equal to 10 select UCS2, whose length counts octets, so the header is
			// subtracted directly; otherwise the length counts septets, and a 6-octet header (48
			// bits) with its fill bits skips (48 + 6) / 7 = 7 septets.
			if ((dataCoding & 0x0C) == 0x08)
				sms.Message = Encoding.BigEndianUnicode.GetString(octets, i + 1 + header, octets[i] - header);
			else
				sms.Message = ToText(Unpack(octets, i + 1, octets[i]).Skip((header * 8 + 6) / 7).ToArray());	// the header and its fill bits take whole septets
			return sms;
		}

		private static string EncodeNumber(string cellNumber)
		{
			string digits = cellNumber.TrimStart('+');
			StringBuilder address = new StringBuilder(digits.Length.ToString("X2"));
			// The length octet counts digits, not octets, and never includes the +.
			address.Append(cellNumber.StartsWith("+") ? "91" : "81");	// international, else unknown
			// Digits go two per octet with the low nibble first, so an odd count is padded with F:
			// 46708251358 becomes 6407281553F8.
			if (digits.Length % 2 == 1)
				digits += "F";
			for (int i = 0; i < digits.Length; i += 2)
				address.Append(digits[i + 1]).Append(digits[i]);
			return address.ToString();
		}

		private static string DecodeNumber(byte[] octets, int offset, int digits)
		{
			StringBuilder number = new StringBuilder();
			for (int d = 0; d < digits; d++)
			{
				int octet = octets[offset + d / 2];
				// An even digit comes from the low nibble; a pad F in the last high nibble is not
				// read, because only the given count of digits is taken.
				number.Append((d % 2 == 0 ? octet & 0x0F : octet >> 4).ToString("X"));
			}
			return number.ToString();
		}

		private static byte[] ToSeptets(string text)
		{
			List<byte> septets = new List<byte>();
			foreach (char c in text)
			{
				int extension = ExtensionCharacters.IndexOf(c);
				int septet = DefaultAlphabet.IndexOf(c);
				// The extension lookup wins; a character found in neither table becomes septet 63,
				// which the default alphabet holds as '?'.
				if (extension >= 0)
				{
					septets.Add(0x1B);
					septets.Add(ExtensionSeptets[extension]);
				}
				else
					septets.Add((byte)(septet >= 0 ? septet : '?'));
			}
			return septets.ToArray();
		}

		private static string ToText(byte[] septets)
		{
			StringBuilder text = new StringBuilder();
			for (int i = 0; i < septets.Length; i++)
			{
				// ESC is joined with the next septet only when that septet is in the extension
				// table; otherwise ESC is written as the alphabet's own character, and the next
				// septet is read on its own.
				int extension = i + 1 < septets.Length && septets[i] == 0x1B ? Array.IndexOf(ExtensionSeptets, septets[i + 1]) : -1;
				if (extension >= 0)
				{
					text.Append(ExtensionCharacters[extension]);
					i++;
				}
				else
					text.Append(DefaultAlphabet[septets[i]]);
			}
			return text.ToString();
		}

		private static byte[] Pack(byte[] septets)
		{
			// Septet i starts at bit 7i, with the lowest bit first; 10 septets make 70 bits, which
			// round up to 9 octets.
			byte[] octets = new byte[(septets.Length * 7 + 7) / 8];
			for (int i = 0; i < septets.Length; i++)
			{
				int bit = i * 7;
				int value = septets[i] << (bit % 8);
				octets[bit / 8] |= (byte)value;
				// Bits past the last octet are always zero here, so they are dropped instead of
				// overrunning the array.
				if (bit / 8 + 1 < octets.Length)
					octets[bit / 8 + 1] |= (byte)(value >> 8);
			}
			return octets;
		}

		private static byte[] Unpack(byte[] octets, int offset, int count)
		{
			byte[] septets = new byte[count];
			for (int i = 0; i < count; i++)
			{
				int bit = i * 7;
				int value = octets[offset + bit / 8] >> (bit % 8);
				// Only a septet that starts at bit 2 to 7 of an octet runs into the next octet.
				if (bit % 8 > 1)
					value |= octets[offset + bit / 8 + 1] << (8 - bit % 8);
				septets[i] = (byte)(value & 0x7F);
			}
			return septets;
		}

		private static string ToHex(byte[] octets)
		{
			return BitConverter.ToString(octets).Replace("-", "");
		}

		private static byte[] FromHex(string hex)
		{
			// An odd trailing character is dropped, and a pair that is not hex makes
			// Convert.ToByte throw.
			byte[] octets = new byte[hex.Length / 2];
			for (int i = 0; i < octets.Length; i++)
				octets[i] = Convert.ToByte(hex.Substring(i * 2, 2), 16);
			return octets;
		}
	}//end of class
}//end of namespace
