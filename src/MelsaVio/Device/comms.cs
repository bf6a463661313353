/*
 * Implements the client side of a UDP command protocol for networked controllers. Messages built
 * here start with a 4-byte signature and a 4-byte message type, followed by an optional payload.
 * Callers bind a socket to a local IPv4 address with CreateSocket and send with one of the
 * SendMessage overloads. They then poll with a GetResponse variant, which matches either the reply
 * type (command OR REPLY_MSG_TYPE) or the error reply (also OR ERROR_MSG_TYPE). The nested structs
 * parse reply payloads through SpanReader, and some serialize requests through Compile.
 * ScanNetworkDevices broadcasts an info request on each IPv4 adapter and fills the static
 * NetworkDevices map.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using MelsaVio;
using MelsaVio.Device;

namespace MelsaVio.Device
{
	public partial class Comms
	{
		/// <summary>
		/// The outer key is the local adapter address a reply arrived on, and the inner key is the
		/// replying device's address. ScanNetworkDevices clears it and then refills it.
		/// </summary>
		public static Dictionary<IPAddress, Dictionary<IPAddress, DeviceInfo>> NetworkDevices { get; } = new();

		/// <summary>
		/// Size of the receive buffers used by the scan and by the response readers that parse full
		/// payloads.
		/// </summary>
		public const uint MAX_MSG_SIZE = 1500;
		/// <summary>
		/// Destination UDP port for messages addressed by IP; GetASIEndPoint pairs it with the
		/// device address.
		/// </summary>
		public const int IntellECAT_LISTENING_PORT = 62100;

		/// <summary>
		/// Written as the first four bytes of each header built here and checked first on each
		/// received datagram; datagrams with any other value are ignored.
		/// </summary>
		public const uint SmartASI_MSG_SIGN         = 0xAA4321BB;
		public const uint REPLY_MSG_TYPE            = 0x40000000;	// OR this with any command type to get its reply type!
		public const uint ERROR_MSG_TYPE            = 0x20000000;	// Zero-padded error code in Arg 1 field indicates command nack
		public const uint NO_RESPONSE_MSG           = 0x10000000;	// Controller does not respond to this command with an ACK or NAK
		public const uint DELAYED_RESPONSE_MSG      = 0x08000000;	// Controller delays sending a response to this command by delay value in Arg 2
		public const uint SMARTASI_MSG_BASE         = 0x00005000;

		public const uint SMARTASI_CAPS             = 0x0000503C;
		public const uint LDR_PROG_STOP             = 0x00005046;
		public const uint LDR_PROG_RUN              = 0x0000505A;
		public const uint INIT_MONITOR              = 0x0000505F;
		public const uint GET_STATUS                = 0x00005064;
		public const uint BASIC_PROG_DISP_STR       = 0x0000506E;
		public const uint SMARTASI_GET_PLATFORM     = 0x00005082;
		public const uint SMARTASI_GET_CONFIG       = 0x0000508C;
		public const uint SMARTASI_SET_CONFIG       = 0x00005091; 
		public const uint SMARTASI_SET_REGISTER     = 0x00005096; 
		public const uint SMARTASI_SET_SUBROUTINE   = 0x000050A0;

		public const uint DEVCFG_MSG_TYPE           = 0x00009090;
		public const uint FWUPG_IPFW_INFO           = 0x00009091;
		public const uint FWUPG_FW_STATS            = 0x00009092;

		public const uint FLASH_ERASE_ALL           = 0x00009093;

		public const uint FLASH_DNLD_START          = 0x00009095;

		public const uint FLASH_DNLD_CONT           = 0x00009097;

		public const uint FLASH_DNLD_END            = 0x00009099;
		public const uint DNLD_INTERLOCKS           = 0x0000909A;
		public const uint DNLD_INIT_PARAMS          = 0x0000909B;

		public const uint READ_FLASH                = 0x0000909C;
		public const uint VERIFY_FLASH              = 0x0000909E;

		public const uint FWUPG_REBOOT              = 0x000090A4;
		public const uint FW_REBOOT_KEY             = 0xABCDEF99;

		public const uint FWUPG_SWITCH_TO_BL        = 0x000090A9;

		public const uint FWUPG_NEW_IP_ADDR         = 0x000090CC;
		
		public const uint FWUPG_PROGRAM_ERASE       = 0x000090D1;
		
		public const uint UNLOCK_FEATURE            = 0x000090D6;
		public const uint FEATURE_STATUS            = 0x000090E0;

		public const uint FEATURE_STATUS2           = 0x000090E2;

		public const uint SAVE_FLASH_CFG            = 0x000090E5;

		public const uint GET_FIRMWARE_CFG          = 0x000090E7;	
		public const uint SET_FIRMWARE_CFG          = 0x000090E9;	
			
		public const uint CLEAR_EXCEPTION_DATA      = 0x000090EF;	

		public const uint RESCAN_ASI_SLAVES         = 0x000090F4;
		
		public const uint ENABLE_UDP_DEBUG_MSGS     = 0x000090F9;	
		
		public const uint SLAVE_COMMAND             = 0x00009103;	
		public const uint GET_SLAVE_NETLIST         = 0x00009108;	 
		public const uint SET_SLAVE_OVERRIDE        = 0x0000910D;	 

		public const uint NETWORK_TEST              = 0x00009118;
		public const uint NETWORK_TEST_REPORT       = 0x00009119;	

		public const int ASI_CHANGE_ADDRESS = 0;
		public const int ASI_CHANGE_EXID1   = 5;

		/// <summary>
		/// Fixed payload length of MsgFileTransfer and MsgFOETransfer; shorter chunks are padded to
		/// it with zeros.
		/// </summary>
		public const uint MAX_PROG_BYTES            = 512;

		public const uint BASE_MSG_TYPE             = 0x0000B0B0;
		public const uint ENABLE_ECAT_LOOPBACK      = 0x0000B1AA;
		/// <summary>
		/// Local status codes. GetErrorMessage has text for 0 through 7, and ERROR_NO_RESPONSE is
		/// what the response readers report when their timeout runs out.
		/// </summary>
		public const int ERROR_NONE                 = 0;
		public const int ERROR_DEVICE_OFFLINE       = 1;
		public const int ERROR_CHECKSUM_MISMATCH    = 2;
		public const int ERROR_FILE_LOAD            = 3;
		public const int ERROR_DOWNLOAD             = 4;
		public const int ERROR_UPLOAD               = 5;
		public const int ERROR_UNSUPPORTED_VERSION  = 6;
		public const int ERROR_INVALID_DEVICE       = 7;
		public const int ERROR_NO_RESPONSE          = -2;
		public const int ERROR_NO_XML               = 145;
		public const int ERROR_ODD_ADDRESS          = 150;
		public const int ERROR_OVER_MAX_LEN         = 151;		
		public const int ERROR_DATA_MISMATCH        = 155;


		public const uint PROG_BFR_SZ = 131072 + 50; // 128K + 50

		/// <summary>
		/// Resolves the local host name through DNS and keeps only IPv4 addresses. An empty array
		/// means no IPv4 address was found, and then a scan sends nothing.
		/// </summary>
		public static IPAddress[] GetNetworkAdapters()
		{
			IPHostEntry host = Dns.GetHostEntry(Dns.GetHostName());
			var list = new List<IPAddress>();
			foreach (var ip in host.AddressList)
			{
				if (ip.AddressFamily == AddressFamily.InterNetwork)
					list.Add(ip);
			}
			return list.ToArray();
		}

		private static IPAddress GetBroadcastIP(IPAddress adapterIP)
		{
			// The RemoteIP\BroadcastIP setting can point discovery and auto-assign elsewhere, e.g.
			// at 127.0.0.1; without it the limited broadcast address is used.
			if (IPAddress.TryParse(RegistryHelper.GetSetting(TelvoTixRegistryFolder.RemoteIP, "BroadcastIP", ""), out var address))
				return address;
			return new IPAddress(0xFFFFFFFF);
		}

		/// <summary>
		/// Cap on DebugMsg text; DebugMsg.Create never reads more than this many text bytes.
		/// </summary>
		public const int MAX_DBG_TEXT = 200;


		/// <summary>
		/// Shared progress of a running scan, climbing from 0 to about 1. A non-zero value also
		/// acts as the busy flag that makes a second ScanNetworkDevices call return at once, and
		/// the completion action resets it.
		/// </summary>
		private static float actionProgress = 0f;

		/// <summary>
		/// Initiates a scan of all devices on the network
		/// </summary>
		/// <param name="timePeriod">amount of time to scann for devices in milliseconds</param>
		public static void ScanNetworkDevices(int timePeriod, Action callback)
		{
			// A scan is already running: return without clearing NetworkDevices or invoking
			// callback.
			if (actionProgress != 0f)
				return;

			byte[] buffer = new byte[MAX_MSG_SIZE];
			EndPoint DevAddr = new IPEndPoint(0, 0);
			actionProgress = 0f;

			IPAddress[] adapterList = GetNetworkAdapters();
			// Results of the previous scan are dropped before any request goes out.
			NetworkDevices.Clear();

			ProgressDialog.MonitorActionProgress(() =>
			{
				var socketList = new List<Socket>();
				foreach (var ip in adapterList)
				{
					// The inner map is created for each adapter even if its socket fails to bind,
					// so the nested indexer below never meets a missing outer key.
					NetworkDevices[ip] = new();
					// Port 0 lets the OS pick a local port; a null result means the bind failed
					// and the adapter is skipped.
					var pSocket = CreateSocket(ip, 0);
					if (pSocket != null)
					{
						pSocket.EnableBroadcast = true;
						var destIP = GetBroadcastIP(ip);
						// Header-only request. The reply type checked below is 0x40000000 |
						// 0x08000000 | 0x9091 = 0x48009091.
						SendMessage(pSocket, destIP, FWUPG_IPFW_INFO | DELAYED_RESPONSE_MSG);
						socketList.Add(pSocket);
					}
				}

				Span<byte> span = buffer;
				// Polls each socket every 20 ms until timePeriod is used up. For timePeriod 1000
				// there are 50 passes and actionProgress rises by 0.02 per pass to 1.0. A period
				// that is not a multiple of 20, such as 1010, still runs whole passes (51 here).
				int delay = timePeriod;
				do
				{
					foreach (var pSocket in socketList)
					{
						// Drains every queued datagram before sleeping, so replies from many
						// devices on one adapter are read in the same pass.
						while (pSocket.Available > 0)
						{
							try
							{
								// Receive errors are only logged and not rethrown.
								pSocket.ReceiveFrom(buffer, SocketFlags.None, ref DevAddr);
							}
							catch (SocketException e)
							{
								Console.WriteLine(e.Message);
							}
							IPEndPoint endPoint = (IPEndPoint)DevAddr;
							// BitConverter reads in host byte order, the same order SendMessage
							// uses to write the header.
							var msgSign = BitConverter.ToUInt32(span);
							var msgType = BitConverter.ToUInt32(span.Slice(4));

							if (msgSign == SmartASI_MSG_SIGN && msgType == (REPLY_MSG_TYPE | DELAYED_RESPONSE_MSG | FWUPG_IPFW_INFO))
							{
								// The device record starts right after the 8-byte header; replies
								// that DeviceInfo.Create rejects are dropped.
								if (DeviceInfo.Create(span.Slice(8), out DeviceInfo info))
								{
									// The socket was bound to one adapter address, so its local
									// address is the outer key created above.
									if (pSocket.LocalEndPoint is IPEndPoint localEndPoint)
									{
										// Get the IP address
										var localAddress = localEndPoint.Address; // This could be any valid local IP
										// A second reply from the same device overwrites the first
										// entry.
										var deviceAddress = endPoint.Address;

										// Set the value in the nested dictionary
										NetworkDevices[localAddress][deviceAddress] = info;
									}
								}
							}
						}
					}

					Thread.Sleep(20);
					delay -= 20;
					actionProgress += 20 / (float)timePeriod;

				} while (delay > 0);

				// Sockets are closed only after the full scan period, inside the background
				// action.
				foreach (var pSocket in socketList)
					pSocket.Dispose();

			}, progressFunction, () =>
			{
				// Resetting to zero re-arms ScanNetworkDevices before the caller's callback runs.
				actionProgress = 0;
				callback.Invoke();
			}, "Scanning Available Networks ...");

			// Local function handed to the dialog as the progress source, so each poll reads the
			// shared field.
			float progressFunction()
			{
				return actionProgress;
			}
		}

		public static void AutoConfigureNetwork()
		{
			// One MsgGeneric is reused for all adapters. Each pass overwrites dwArg1 and dwArg2,
			// and the other fields keep the zeros set by the constructor.
			MsgGeneric msgGeneric = new MsgGeneric();
			var adapterList = GetNetworkAdapters();
			foreach (var ip in adapterList)
			{
				byte[] addr = ip.GetAddressBytes();
				addr[3] = 95;

				msgGeneric.dwArg1 = 0xAA77EEDD;
				// Packs the four address bytes into a uint in host byte order.
				msgGeneric.dwArg2 = BitConverter.ToUInt32(addr);
				var pSocket = CreateSocket(ip, 0);
				if (pSocket != null)
				{
					pSocket.EnableBroadcast = true;
					var destIP = GetBroadcastIP(ip);
					// MsgGeneric is not ICompilable, so the generic SendMessage serializes it with
					// FileManager.StructToBytes.
					SendMessage(pSocket, destIP, msgGeneric, FWUPG_NEW_IP_ADDR);
				}
			}
		}
		

		/// <summary>
		/// Send a command to the device
		/// </summary>
		/// <param name="pSocket">socket to send from</param>
		/// <param name="destAddress">address of the device</param>
		/// <param name="payload">array of bytes to format and send after generic command header</param>
		/// <param name="messageType">command type message ID</param>
		/// <returns>number of bytes sent</returns>
		public static int SendMessage(Socket pSocket, IPAddress destAddress, byte[] payload, uint messageType)
		{
			// The header is 8 bytes: SmartASI_MSG_SIGN at offset 0, messageType at 4, and the
			// payload from 8. A 24-byte MsgGeneric becomes a 32-byte datagram.
			byte[] message = new byte[payload.Length + 8];

			BitConverter.GetBytes(SmartASI_MSG_SIGN).CopyTo(message, 0);
			BitConverter.GetBytes(messageType).CopyTo(message, 4);
			payload.CopyTo(message, 8);

			var endPoint = GetASIEndPoint(destAddress);
			try
			{
				// Returns the bytes sent, or 0 when the socket throws or is already disposed. The
				// header-only overload returns -1 instead.
				return pSocket.SendTo(message, message.Length, SocketFlags.None, endPoint);
			}
			catch (SocketException)
			{
				return 0;
			}
			catch (ObjectDisposedException)
			{
				return 0;
			}
		}

		/// <summary>
		/// Send a command to the device
		/// </summary>
		/// <param name="pSocket">socket to send from</param>
		/// <param name="destAddress">address of the device</param>
		/// <param name="payload">array of bytes to format and send after generic command header</param>
		/// <param name="messageType">command type message ID</param>
		/// <returns>number of bytes sent</returns>
		public static async Task<int> SendMessageAsync(Socket pSocket, IPAddress destAddress, byte[] payload, uint messageType)
		{
			// Same framing as the synchronous byte[] overload. Only SocketException maps to 0
			// here, so other exceptions, including ObjectDisposedException, reach the caller
			// through the task.
			byte[] message = new byte[payload.Length + 8];

			BitConverter.GetBytes(SmartASI_MSG_SIGN).CopyTo(message, 0);
			BitConverter.GetBytes(messageType).CopyTo(message, 4);
			payload.CopyTo(message, 8);
			var endPoint = GetASIEndPoint(destAddress);

			try
			{
				return await pSocket.SendToAsync(new ArraySegment<byte>(message), SocketFlags.None, endPoint);
			}
			catch (SocketException)
			{
				return 0;
			}
		}

		/// <summary>
		/// Chooses the payload encoding. ICompilable types write their own field layout through
		/// Compile, and anything else goes through FileManager.StructToBytes. The bytes then get
		/// the standard 8-byte header.
		/// </summary>
		public static int SendMessage<T>(Socket pSocket, IPAddress destAddress, T payload, uint messageType)
		{
			byte[] payloadBytes;
			if (payload is ICompilable compilable)
			{
				using var memoryStream = new MemoryStream();
				using var wrt = new BinaryWriter(memoryStream);
				{
					compilable.Compile(wrt);
					payloadBytes = memoryStream.ToArray();
				}
			}
			else
				payloadBytes = FileManager.StructToBytes(payload);

			return SendMessage(pSocket, destAddress, payloadBytes, messageType);
		}

		/// <summary>
		/// Async counterpart of the generic overload above, with the same choice of encoding.
		/// </summary>
		public static async Task<int> SendMessageAsync<T>(Socket pSocket, IPAddress destAddress, T payload, uint messageType)
		{
			byte[] payloadBytes;

			if (payload is ICompilable compilable)
			{
				using var memoryStream = new MemoryStream();
				using var wrt = new BinaryWriter(memoryStream);
				{
					compilable.Compile(wrt);
					payloadBytes = memoryStream.ToArray();
				}
			}
			else
				payloadBytes = FileManager.StructToBytes(payload);

			return await SendMessageAsync(pSocket, destAddress, payloadBytes, messageType);
		}

		/// <summary>
		/// Send a command to the device
		/// </summary>
		/// <param name="pSocket">socket to send from</param>
		/// <param name="destAddress">address of the device</param>
		/// <param name="messageType">command type message ID</param>
		/// <returns>number of bytes sent</returns>
		public static int SendMessage(Socket pSocket, IPAddress destAddress, uint messageType)
		{
			// Header-only command: 12 bytes, with the last four left zero.
			byte[] message = new byte[12];

			BitConverter.GetBytes(SmartASI_MSG_SIGN).CopyTo(message, 0);
			BitConverter.GetBytes(messageType).CopyTo(message, 4);

			try
			{
				// Any exception is printed and turned into -1, unlike the payload overloads, which
				// return 0.
				return pSocket.SendTo(message, message.Length, SocketFlags.None, GetASIEndPoint(destAddress));
			}
			catch (Exception e)
			{
				Console.WriteLine(e);
				return -1;
			}
		}

		/// <summary>
		/// Send a command to the device
		/// </summary>
		/// <param name="pSocket">socket to send from</param>
		/// <param name="destAddress">address of the device</param>
		/// <param name="messageType">command type message ID</param>
		/// <returns>number of bytes sent</returns>
		public static async Task<int> SendMessageAsync(Socket pSocket, IPAddress destAddress, uint messageType)
		{
			// Async counterpart of the header-only send, with the same 12-byte frame and -1 on any
			// exception.
			byte[] message = new byte[12];

			BitConverter.GetBytes(SmartASI_MSG_SIGN).CopyTo(message, 0);
			BitConverter.GetBytes(messageType).CopyTo(message, 4);

			try
			{
				return await pSocket.SendToAsync(new ArraySegment<byte>(message), SocketFlags.None, GetASIEndPoint(destAddress));
			}
			catch (Exception e)
			{
				Console.WriteLine(e);
				return -1;
			}
		}

		/// <summary>
		/// Sends the struct bytes as they are to a caller-given endpoint, with no signature or type
		/// added, so _struct must carry its own header. Returns 0 on success and -1 on any failure,
		/// not a byte count.
		/// </summary>
		public static int SendMessage<T>(Socket pSocket, T _struct, EndPoint endPoint)
		{
			byte[] message = FileManager.StructToBytes(_struct);

			int result = 0;
			try
			{
				pSocket.SendTo(message, SocketFlags.None, endPoint);
			}
			catch
			{
				result = -1;
				Console.WriteLine("Failed to send message to: " + endPoint.ToString());
			}

			return result;
		}

		/// <summary>
		/// Async form of the raw-struct send above, with the same 0/-1 result.
		/// </summary>
		public static async Task<int> SendMessageAsync<T>(Socket pSocket, T _struct, EndPoint endPoint)
		{
			byte[] message = FileManager.StructToBytes(_struct);

			int result = 0;
			try
			{
				await pSocket.SendToAsync(new ArraySegment<byte>(message), SocketFlags.None, endPoint);
			}
			catch
			{
				result = -1;
				Console.WriteLine("Failed to send message to: " + endPoint.ToString());
			}

			return result;
		}

		/// <summary>
		/// Checks to see if response from a command was received
		/// </summary>
		/// <param name="pSocket">socket the command was sent from</param>
		/// <param name="MsgCode">Command type message ID that was used for the command</param>
		/// <param name="timeout">timeout in milliseconds to wait for response</param>
		/// <returns>true if a reply was received, false if timed out or an error reply was received.</returns>
		public static bool GetResponse(Socket pSocket, uint MsgCode, int timeout, out int errorCode)
		{
			// Only the signature, the type and the first argument are inspected, so a 12-byte
			// buffer suffices.
			byte[] RxBytes = new byte[12];
			EndPoint DevAddr = new IPEndPoint(0, 0);
			errorCode = 0;
			// Back-off: sleeps 0, 2, 4 … 18 ms, then 20 ms per pass. With timeout 100 the sleeps
			// total 110 ms on the 11th pass, which ends the wait.
			int CurrDelay = 0;
			while (true)
			{
				try
				{
					if (pSocket.Available > 0)
					{
						pSocket.ReceiveFrom(RxBytes, SocketFlags.None, ref DevAddr);
						UInt32 MsgSign = BitConverter.ToUInt32(RxBytes, 0);
						UInt32 MsgType = BitConverter.ToUInt32(RxBytes, 4);
						// Exactly one datagram is read per pass. Foreign datagrams and replies to
						// other commands are consumed and discarded.
						if (MsgSign == SmartASI_MSG_SIGN)
						{
							// A reply to GET_STATUS has type 0x40005064. The error form 0x60005064
							// carries the device's error code in the next four bytes.
							if (MsgType == (REPLY_MSG_TYPE | MsgCode))
								return true;

							else if (MsgType == (REPLY_MSG_TYPE | ERROR_MSG_TYPE | MsgCode))
							{
								errorCode = BitConverter.ToInt32(RxBytes, 8);
								return false;
							}

						}
					}
				}
				catch { }
				// Errors in the read above are ignored, and polling continues until a reply
				// arrives or the timeout runs out.
				Thread.Sleep(CurrDelay);
				timeout -= CurrDelay;

				if (timeout <= 0)
				{
					errorCode = ERROR_NO_RESPONSE;
					return false;
				}

				if (CurrDelay < 20)
					CurrDelay += 2;
			}
		}

		/// <summary>
		/// Same matching as GetResponse, but the result comes back as a tuple and the waits use
		/// Task.Delay. The delays go 1, 3 … 19 ms and then stay at 21 ms. The receive itself is
		/// synchronous, but it is only called when Available reports queued data.
		/// </summary>
		public static async Task<(bool result, int errorCode)> GetResponseAsync(Socket pSocket, uint MsgCode, int timeout)
		{
			byte[] RxBytes = new byte[12];
			EndPoint DevAddr = new IPEndPoint(0, 0);
			int errorCode = 0;
			int CurrDelay = 1;
			while (true)
			{
				try
				{
					if (pSocket.Available > 0)
					{
						pSocket.ReceiveFrom(RxBytes, ref DevAddr);
						UInt32 MsgSign = BitConverter.ToUInt32(RxBytes, 0);
						UInt32 MsgType = BitConverter.ToUInt32(RxBytes, 4);

						if (MsgSign == SmartASI_MSG_SIGN)
						{
							if (MsgType == (REPLY_MSG_TYPE | MsgCode))
								return (true, errorCode);

							else if (MsgType == (REPLY_MSG_TYPE | ERROR_MSG_TYPE | MsgCode))
							{
								errorCode = BitConverter.ToInt32(RxBytes, 8);
								return (false, errorCode);
							}
						}
					}
				}
				catch (Exception)
				{

				}

				await Task.Delay(CurrDelay);
				timeout -= CurrDelay;

				if (timeout <= 0)
				{
					errorCode = ERROR_NO_RESPONSE;
					return (false, errorCode);
				}

				if (CurrDelay < 20)
					CurrDelay += 2;
			}
		}

		/// <summary>
		/// Reads whole datagrams into a MAX_MSG_SIZE buffer and parses the bytes after the header,
		/// trimmed to the received length, as T. A matching reply that T's Create rejects is
		/// dropped, and polling continues.
		/// </summary>
		public static async Task<(bool, int, T)> GetResponseAsync<T>(Socket pSocket, Memory<byte> buffer, uint MsgCode, int timeout) where T : ISpanObject<T>
		{
			byte[] RxBytes = new byte[MAX_MSG_SIZE];
			EndPoint DevAddr = new IPEndPoint(0, 0);
			int errorCode = 0;
			int CurrDelay = 1;
			while (true)
			{
				try
				{
					if (pSocket.Available > 0)
					{
						int received = pSocket.ReceiveFrom(RxBytes, ref DevAddr);
						uint MsgSign = BitConverter.ToUInt32(RxBytes, 0);
						uint MsgType = BitConverter.ToUInt32(RxBytes, 4);
						if (MsgSign == SmartASI_MSG_SIGN)
						{
							if (MsgType == (REPLY_MSG_TYPE | MsgCode))
							{
								// For a 32-byte datagram the parser sees bytes 8 through 31, for
								// example the 24 bytes of a MsgGeneric.
								if (SpanObject<T>.Create(RxBytes.AsSpan(8, received - 8), out T result))
									return (true, errorCode, result);
							}

							else if (MsgType == (REPLY_MSG_TYPE | ERROR_MSG_TYPE | MsgCode))
							{
								errorCode = BitConverter.ToInt32(RxBytes, 8);
								return (false, errorCode, default);
							}

						}
					}
				}
				catch { }
				await Task.Delay(CurrDelay);
				timeout -= CurrDelay;

				if (timeout <= 0)
				{
					errorCode = ERROR_NO_RESPONSE;
					return (false, errorCode, default);
				}

				if (CurrDelay < 20)
					CurrDelay += 2;
			}

		}

		/// <summary>
		/// Receives into the caller's buffer and polls at a fixed 10 ms with no back-off. The
		/// buffer must be array-backed, because the receive goes through the segment that
		/// TryGetArray returns. T sees everything from offset 8 to the end of buffer, not only the
		/// received bytes.
		/// </summary>
		public static async Task<(bool, int, T)> AsyncGetResponse<T>(Socket pSocket, Memory<byte> buffer, uint MsgCode, int timeout) where T : ISpanObject<T>
		{
			EndPoint DevAddr = new IPEndPoint(0, 0);
			int errorCode = 0;
			int CurrDelay = 10;
			while (true)
			{
				try
				{
					if (pSocket.Available > 0)
					{
						MemoryMarshal.TryGetArray<byte>(buffer, out var segment);
						// The receive result, including the sender, is not used; DevAddr only
						// supplies the address family.
						await pSocket.ReceiveFromAsync(segment, SocketFlags.None, DevAddr);
						uint MsgSign = BitConverter.ToUInt32(buffer.Span.Slice(0, 4));
						uint MsgType = BitConverter.ToUInt32(buffer.Span.Slice(4, 4));
						if (MsgSign == SmartASI_MSG_SIGN)
						{
							if (MsgType == (REPLY_MSG_TYPE | MsgCode))
							{
								if (SpanObject<T>.Create(buffer.Span.Slice(8), out T result))
									return (true, errorCode, result);
							}

							else if (MsgType == (REPLY_MSG_TYPE | ERROR_MSG_TYPE | MsgCode))
							{
								errorCode = BitConverter.ToInt32(buffer.Span.Slice(8, 4));
								return (false, errorCode, default);
							}

						}
					}
				}
				catch { }
				await Task.Delay(CurrDelay);
				timeout -= CurrDelay;

				if (timeout <= 0)
				{
					errorCode = ERROR_NO_RESPONSE;
					return (false, errorCode, default);
				}
			}
		}

		/// <summary>
		/// Reply payload holding a single 32-bit value; Create returns false if the reader throws.
		/// </summary>
		public struct MsgCmd : ISpanObject<MsgCmd>
		{
			public uint Data;
			public int Size => 4;

			public static bool Create(ReadOnlySpan<byte> span, [NotNullWhen(true)] out MsgCmd obj)
			{
				var reader = new SpanReader(span);
				try
				{
					obj = new MsgCmd
					{
						Data = reader.ReadUInt()
					};
					return true;
				}
				catch
				{
					obj = default;
					return false;
				}
			}
		}

		/// <summary>
		/// Sequential layout, 4-byte packing and the ByValArray attribute give a 24-byte marshaled
		/// form: four uints, then eight inline bytes. This matches Size and the order Create reads
		/// in.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, Pack = 4)]
		public struct MsgGeneric : ISpanObject<MsgGeneric>
		{
			public uint		dwArg1;
			public uint		dwArg2;
			public uint		dwArg3;
			public uint		dwArg4;

			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
			public byte[]	bArg;

			/// <summary>
			/// The explicit constructor allocates bArg. A default(MsgGeneric) has a null array, so
			/// a value whose BArg gets filled must be made with new.
			/// </summary>
			public MsgGeneric()
			{
				dwArg1 = dwArg2 = dwArg3 = dwArg4 = 0;
				bArg = new byte[8];
			}

			/// <summary>
			/// Write-only; it copies into the existing 8-byte array. Span.TryCopyTo copies nothing
			/// when the source is longer than 8 bytes, and a shorter source leaves the tail
			/// unchanged.
			/// </summary>
			public ReadOnlySpan<byte> BArg
			{
				set => value.TryCopyTo(bArg);
			}

			public int Size => 24;

			public static bool Create(ReadOnlySpan<byte> span, [NotNullWhen(true)] out MsgGeneric obj)
			{
				var reader = new SpanReader(span);
				try
				{
					// The object initializer runs the constructor first, so BArg has an array to
					// copy into; the fields are read in wire order.
					obj = new MsgGeneric
					{
						dwArg1 = reader.ReadUInt(),
						dwArg2 = reader.ReadUInt(),
						dwArg3 = reader.ReadUInt(),
						dwArg4 = reader.ReadUInt(),
						BArg = reader.ReadBytes(8)
					};
					return true;
				}
				catch
				{
					obj = default;
					return false;
				}
			}
		}

		/// <summary>
		/// Extended argument block: eight uints, eight floats and eight bytes, 32 + 32 + 8 = 72
		/// bytes, read in that order by Create. The setters copy into arrays the constructor
		/// allocates.
		/// </summary>
		public struct MsgGenericEx : ISpanObject<MsgGenericEx>
		{
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
			public uint[] iArg;

			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
			public float[] fArg;

			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
			public byte[] bArg;

			public MsgGenericEx()
			{
				iArg = new uint[8];
				fArg = new float[8];
				bArg = new byte[8];
			}

			public ReadOnlySpan<UInt32> IArg
			{
				set => value.TryCopyTo(iArg);
			}

			public ReadOnlySpan<float> FArg
			{
				set => value.TryCopyTo(fArg);
			}

			public ReadOnlySpan<byte> BArg
			{
				set => value.TryCopyTo(bArg);
			}

			public int Size => 72;

			public static bool Create(ReadOnlySpan<byte> span, [NotNullWhen(true)] out MsgGenericEx obj)
			{
				var reader = new SpanReader(span);
				try
				{
					obj = new MsgGenericEx
					{
						IArg = reader.ReadUInts(8),
						FArg = reader.ReadSingles(8),
						BArg = reader.ReadBytes(8)
					};
					return true;
				}
				catch
				{
					obj = default;
					return false;
				}
			}
		}

		/// <summary>
		/// Same pattern with eight ulongs in front: 64 + 32 + 32 + 8 = 136 bytes.
		/// </summary>
		public struct MsgGeneric64 : ISpanObject<MsgGeneric64>
		{
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
			public ulong[] arg64;

			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
			public uint[] iArg;

			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
			public float[] fArg;

			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
			public byte[] bArg;

			public MsgGeneric64()
			{
				arg64 = new ulong[8];
				iArg = new UInt32[8];
				fArg = new float[8];
				bArg = new byte[8];
			}

			public ReadOnlySpan<UInt64> Arg64
			{
				set => value.TryCopyTo(arg64);
			}

			public ReadOnlySpan<UInt32> IArg
			{
				set => value.TryCopyTo(iArg);
			}

			public ReadOnlySpan<float> FArg
			{
				set => value.TryCopyTo(fArg);
			}

			public ReadOnlySpan<byte> BArg
			{
				set => value.TryCopyTo(bArg);
			}

			public int Size => 136;

			public static bool Create(ReadOnlySpan<byte> span, [NotNullWhen(true)] out MsgGeneric64 obj)
			{
				var reader = new SpanReader(span);
				try
				{
					obj = new MsgGeneric64
					{
						Arg64 = reader.ReadULongs(8),
						IArg = reader.ReadUInts(8),
						FArg = reader.ReadSingles(8),
						BArg = reader.ReadBytes(8)
					};
					return true;
				}
				catch
				{
					obj = default;
					return false;
				}
			}
		}

		/// <summary>
		/// Debug text reply: a 2-byte length followed by text. Size counts the full 202-byte slot,
		/// 2 for the length plus MAX_DBG_TEXT.
		/// </summary>
		public struct DebugMsg : ISpanObject<DebugMsg>
		{
			ushort	   byteCount;	// 2
			string	   debugText; // MAX_DBG_TEXT = 200

			public DebugMsg()
			{
				byteCount = 0;
				debugText = "";
			}

			public ushort ByteCount
			{
				readonly get => byteCount;
				set => byteCount = value;
			}

			public string DebugText
			{
				readonly get => debugText;
				set => debugText = value;
			}

			public int Size => 202;

			public static bool Create(ReadOnlySpan<byte> span, [NotNullWhen(true)] out DebugMsg obj)
			{
				var reader = new SpanReader(span);
				try
				{
					obj = new DebugMsg
					{
						ByteCount = reader.ReadUShort()
					};

					// The length is capped, so a ByteCount of 350 reads 200 bytes, while ByteCount
					// keeps the value as received.
					obj.DebugText = reader.ReadString(Math.Min((int)obj.ByteCount, MAX_DBG_TEXT));

					return true;
				}
				catch
				{
					obj = default;
					return false;
				}
			}
		}

		/// <summary>
		/// One feature record: a code, a color, an activated flag and a 30-byte description, read
		/// in that order.
		/// </summary>
		public struct FeatureInfo : ISpanObject<FeatureInfo>
		{
			public required ushort				        Code { get; init; }
			public required ushort				        Color { get; init; }
			public required byte				        Activated { get; init; }
			public required string				        Description { get; init; }


			public int Size => 36;

			public static bool Create(ReadOnlySpan<byte> span, [NotNullWhen(true)] out FeatureInfo obj)
			{
				var reader = new SpanReader(span);
				try
				{
					obj = new FeatureInfo
					{
						Code = reader.ReadUShort(),
						Color = reader.ReadUShort(),
						Activated = reader.ReadByte(),
						Description = reader.ReadString(30)
					};

					return true;
				}
				catch
				{
					obj = default;
					return false;
				}
			}
		}

		/// <summary>
		/// Count-prefixed list; Create reads FeatureCount FeatureInfo records after the 2-byte
		/// count. Size adds 36 per record, so three features give 2 + 108 = 110.
		/// </summary>
		public struct MsgFeatureList :ISpanObject<MsgFeatureList>
		{
			public required ushort						FeatureCount { get; init; }
			public required FeatureInfo[] FeatureList { get; init; }

			public int Size => 2 + FeatureList.Sum(x => x.Size);

			public static bool Create(ReadOnlySpan<byte> span, [NotNullWhen(true)] out MsgFeatureList obj)
			{
				var reader = new SpanReader(span);
				try
				{
					ushort count = reader.ReadUShort();

					obj = new MsgFeatureList
					{
						FeatureCount = count,
						FeatureList = reader.ReadSpanObjects<FeatureInfo>(count),
					};
					return true;
				}
				catch
				{
					obj = default;
					return false;
				}
			}
		}

		/// <summary>
		/// File chunk: a counter, an aux value and the payload size, then a fixed 512-byte payload
		/// that Create always reads whole, whatever payloadSize says.
		/// </summary>
		public struct MsgFileTransfer : ISpanObject<MsgFileTransfer>
		{
			public uint messageCounter;
			public uint auxInfo;
			public uint payloadSize;

			[MarshalAs(UnmanagedType.ByValArray, SizeConst = (int)MAX_PROG_BYTES)]
			public byte[] payload;

			public MsgFileTransfer()
			{
				messageCounter = 0;
				auxInfo = 0;
				payloadSize = 0;
				payload = new byte[MAX_PROG_BYTES];
			}

			public ReadOnlySpan<byte> Payload
			{
				set => value.TryCopyTo(payload);
			}

			/// <summary>
			/// Taken from the marshaled layout: 12 bytes of uints plus the 512-byte inline array,
			/// 524 in all.
			/// </summary>
			public int Size => Marshal.SizeOf(typeof(MsgFileTransfer));

			public static bool Create(ReadOnlySpan<byte> span, [NotNullWhen(true)] out MsgFileTransfer obj)
			{
				var reader = new SpanReader(span);
				try
				{
					obj = new MsgFileTransfer
					{
						messageCounter = reader.ReadUInt(),
						auxInfo = reader.ReadUInt(),
						payloadSize = reader.ReadUInt(),
						Payload = reader.ReadBytes((int)MAX_PROG_BYTES)
					};
					return true;
				}
				catch
				{
					obj = default;
					return false;
				}
			}
		}

		/// <summary>
		/// Named file chunk. Create reads the address, the 32-byte name, the password, the
		/// checksum, payloadSize and the 512-byte payload, in that order, and Compile writes them
		/// back in the same order.
		/// </summary>
		public struct MsgFOETransfer : ISpanObject<MsgFOETransfer>, ICompilable
		{
			uint _physicalAddress;
			string _fileName;
			uint _password;
			uint _checksum;
			public required uint payloadSize;
			public byte[] payload;

			public MsgFOETransfer()
			{
				_physicalAddress = 0;
				_fileName = null;
				_password = 0;
				_checksum = 0;
				payloadSize = 0;
				payload = new byte[MAX_PROG_BYTES];
			}

			public required uint PhysicalAddress
			{
				readonly get => _physicalAddress;
				set => _physicalAddress = value;
			}

			public required string FileName
			{
				readonly get => _fileName;
				set => _fileName = value;
			}

			public required uint Password
			{
				readonly get => _password;
				set => _password = value;
			}

			public required uint Checksum
			{
				readonly get => _checksum;
				set => _checksum = value;
			}

			/// <summary>
			/// The setter zeroes the 512-byte buffer before copying, so a 100-byte chunk goes out
			/// followed by 412 zero bytes. A source longer than 512 bytes copies nothing and leaves
			/// the buffer all zeros.
			/// </summary>
			public ReadOnlySpan<byte> Payload
			{
				readonly get => payload;
				set
				{
					payload.AsSpan().Clear();
					value.TryCopyTo(payload);
				}
			}

			public int Size => 556;

			public static bool Create(ReadOnlySpan<byte> span, [NotNullWhen(true)] out MsgFOETransfer obj)
			{
				var reader = new SpanReader(span);
				try
				{
					obj = new MsgFOETransfer
					{
						PhysicalAddress = reader.ReadUInt(),
						FileName = reader.ReadString(32),
						Password = reader.ReadUInt(),
						Checksum = reader.ReadUInt(),
						payloadSize = reader.ReadUInt(),
						Payload = reader.ReadBytes((int)MAX_PROG_BYTES),
					};
					return true;
				}
				catch
				{
					obj = default;
					return false;
				}
			}

			/// <summary>
			/// Field order mirrors Create. The payload buffer is written whole, whatever
			/// payloadSize holds.
			/// </summary>
			public bool Compile(BinaryWriter writer)
			{
				writer.Write(PhysicalAddress);

				// The name is ASCII, zero-padded to 32 bytes. If the name needs more than 32
				// bytes, nothing is written and the field stays all zeros.
				var asciiFileName = new byte[32];
				if (Encoding.ASCII.GetByteCount(FileName) <= 32) Encoding.ASCII.GetBytes(FileName, 0, FileName.Length, asciiFileName, 0);
				writer.Write(asciiFileName);

				writer.Write(Password);
				writer.Write(Checksum);
				writer.Write(payloadSize);
				writer.Write(payload);

				return true;
			}
		}

		/// <summary>
		/// Unlike SendMessage, no header is prepended here, because MsgEOE writes its own MsgSign
		/// and MsgType. Returns the bytes sent, or 0 on a socket error.
		/// </summary>
		public static int SendEOEMessage<T>(Socket pSocket, IPAddress destAddress, MsgEOE<T> message) where T : IEOEPayload
		{
			using var memoryStream = new MemoryStream();
			using var wrt = new BinaryWriter(memoryStream);
			{
				message.Compile(wrt);
				var bytes = memoryStream.ToArray();

				var endPoint = GetASIEndPoint(destAddress);

				try
				{
					return pSocket.SendTo(bytes, bytes.Length, SocketFlags.None, endPoint);
				}
				catch (SocketException)
				{
					return 0;
				}
			}
		}

		/// <summary>
		/// Layered frame: the usual signature and type, then a physical address, two 6-byte MAC
		/// arrays and a 16-bit EtherType. These are followed by an inner signature, type and
		/// sequence ID, and finally the payload's own Compile output.
		/// </summary>
		public class MsgEOE<T> : ICompilable where T : IEOEPayload
		{
			/// <summary>
			/// The MAC arrays are fixed at 6 bytes and have only getters, so callers fill them in
			/// place.
			/// </summary>
			public byte[] DestMac { get; } = new byte[6];
			public byte[] SrcMac { get; } = new byte[6];

			public required uint MsgSign { set; get; }
			public required uint MsgType { set; get; }
			public required uint PhysicalAddress { set; get; }
			public UInt16 EtherType { get; }
			public required uint EOESign { set; get; }
			public required uint EOEType { set; get; }
			public required uint SequenceID { set; get; }
			public required T Payload { set; get; }

			public bool Compile(BinaryWriter writer)
			{
				writer.Write(MsgSign);
				writer.Write(MsgType);
				writer.Write(PhysicalAddress);
				writer.Write(DestMac);
				writer.Write(SrcMac);
				writer.Write(EtherType);

				writer.Write(EOESign);
				writer.Write(EOEType);
				writer.Write(SequenceID);

				Payload.Compile(writer);

				return true;
			}
		}

		/// <summary>
		/// Firmware chunk for MsgEOE: a checksum, a size, then the whole 800-byte buffer, whatever
		/// PayloadSize says. The setter zero-clears the buffer before copying, and a source over
		/// 800 bytes copies nothing.
		/// </summary>
		public class EOEFirmwarePayload : IEOEPayload, ICompilable
		{
			public required uint Checksum { set; get; }
			public required uint PayloadSize { set; get; }
			private byte[] payload = new byte[800];
			public required byte[] Payload
			{
				get => payload;
				set
				{
					payload.AsSpan().Clear();
					value.AsSpan().TryCopyTo(payload);
				}
			}
			public bool Compile(BinaryWriter writer)
			{
				writer.Write(Checksum);
				writer.Write(PayloadSize);
				writer.Write(Payload);

				return true;
			}
		}

		public struct msgSetRegisterValue
		{
			public Ladder.LadderValue value;
		}

		/// <summary>
		/// Polls like GetResponseAsync but also records traffic: each datagram, matching or not, is
		/// appended to memoryStream as the whole 1500-byte receive buffer. Returns true on the
		/// reply and false on the error reply or on timeout. The BinaryWriter is not disposed,
		/// which leaves memoryStream open for the caller.
		/// </summary>
		public static async Task<bool> GetResponseMemoryStreamAsync(Socket pSocket, UInt32 MsgCode, int timeout, MemoryStream memoryStream)
		{
			BinaryWriter writer = new BinaryWriter(memoryStream);
			byte[] RxBytes = new byte[MAX_MSG_SIZE];
			EndPoint DevAddr = new IPEndPoint(0, 0);

			int CurrDelay = 1;
			while (true)
			{
				try
				{
					if (pSocket.Available > 0)
					{
						await pSocket.ReceiveFromAsync(new ArraySegment<byte>(RxBytes), SocketFlags.None, DevAddr);
						uint MsgSign = BitConverter.ToUInt32(RxBytes, 0);
						uint MsgType = BitConverter.ToUInt32(RxBytes, 4);
						writer.Write(RxBytes);

						if (MsgSign == SmartASI_MSG_SIGN)
						{
							if (MsgType == (REPLY_MSG_TYPE | MsgCode))
								return (true);
							else if (MsgType == (REPLY_MSG_TYPE | ERROR_MSG_TYPE | MsgCode))
								return (false);
						}
					}
				}
				catch { }

				await Task.Delay(CurrDelay);
				timeout -= CurrDelay;

				if (timeout <= 0)
					return (false);

				if (CurrDelay < 20)
					CurrDelay += 2;
			}
		}

		/// <summary>
		/// Collects every reply to MsgCode queued on the socket into responses, waiting up to
		/// timeout ms for the first one (0 takes only what is already queued). Other datagrams and
		/// replies that fail to parse as T are discarded. A NAK sets errorCode; with no reply at
		/// all errorCode is ERROR_NO_RESPONSE. Returns true when at least one reply was collected.
		/// </summary>
		public static bool GetAllResponses<T>(Socket pSocket, byte[] buffer, out List<T> responses, uint MsgCode, int timeout, out int errorCode) where T : ISpanObject<T>
		{
			EndPoint DevAddr = new IPEndPoint(0, 0);
			responses = new List<T>();
			errorCode = 0;
			int CurrDelay = 0;
			while (true)
			{
				try
				{
					// Drains the whole queue on each pass, so several devices answering one
					// broadcast are all collected.
					while (pSocket.Available > 0)
					{
						int received = pSocket.ReceiveFrom(buffer, SocketFlags.None, ref DevAddr);
						uint MsgSign = BitConverter.ToUInt32(buffer, 0);
						uint MsgType = BitConverter.ToUInt32(buffer, 4);
						// Skips a foreign datagram but keeps draining the queue.
						if (MsgSign != SmartASI_MSG_SIGN)
							continue;

						if (MsgType == (REPLY_MSG_TYPE | MsgCode))
						{
							if (SpanObject<T>.Create(buffer.AsSpan(8, received - 8), out T result))
								responses.Add(result);
						}
						else if (MsgType == (REPLY_MSG_TYPE | ERROR_MSG_TYPE | MsgCode))
							errorCode = BitConverter.ToInt32(buffer, 8);
					}
				}
				catch { }

				// Stops as soon as anything has arrived. An error reply that comes together with
				// good replies still returns true, with errorCode set.
				if (responses.Count > 0 || errorCode != 0)
					return responses.Count > 0;

				// The check comes before the sleep, so after each delay the socket is read once
				// more before the wait can end.
				if (timeout <= 0)
				{
					errorCode = ERROR_NO_RESPONSE;
					return false;
				}

				Thread.Sleep(CurrDelay);
				timeout -= CurrDelay;
				if (CurrDelay < 20)
					CurrDelay += 2;
			}
		}

		/// <summary>
		/// Toggle function for scrambling dmx input and output
		/// </summary>
		/// <param name="dat">a byte containing dmx command to toggle</param>
		/// <param name="scram">a bool value to check whether the dmx signal is scrambled</param>
		/// <returns>byte</returns>
		public static byte HiconScrambleFunc(byte dat, bool scram)
		{
			// 0 and 0xFF swap in both directions. Other values have their bits permuted:
			// scrambling moves bits 0–2 to 1–3, bits 5–7 to 4–6, bit 3 to bit 0 and bit 4 to bit
			// 7, and the unscramble branch is its exact inverse. A permutation keeps the count of
			// set bits, so no other value maps to 0 or 0xFF. Example: 0x01 scrambles to 0x02, and
			// 0x02 unscrambles to 0x01.
			if (dat == 0)
				dat = 0xFF;
			else if (dat == 0xFF)
				dat = 0;
			else if (scram)
				dat = (byte)((dat << 1 & 0xE) | (dat >> 1 & 0x70) | (dat >> 3 & 0x1) | (dat << 3 & 0x80));
			else
				dat = (byte)((dat >> 1 & 0x7) | (dat << 1 & 0xE0) | (dat << 3 & 0x8) | (dat >> 3 & 0x10));

			return dat;
		}

		/// <summary>
		/// Compares two objects in terms of their memory layout
		/// </summary>
		/// <param name="arg1">first object to compare</param>
		/// <param name="arg2">second object to compare</param>
		/// <returns>True of the objects are of the same size and their memory layout is equivalent</returns>
		public static bool MemoryCompare(object arg1, object arg2)
		{
			// Both arguments go through FileManager.StructToBytes, so equality is byte-for-byte on
			// that serialization, and byte arrays of different lengths compare unequal.
			byte[] bytes1 = FileManager.StructToBytes(arg1);
			byte[] bytes2 = FileManager.StructToBytes(arg2);
			return bytes1.AsSpan().SequenceEqual(bytes2);
		}

		/// <summary>
		/// Binds a UDP socket to a local address; pass port 0 to let the OS pick the port. If the
		/// bind fails, the socket is disposed and null is returned, so callers must check for null.
		/// </summary>
		public static Socket CreateSocket(IPAddress ipAddress, int port)
		{
			IPEndPoint localEndPoint = new IPEndPoint(ipAddress, port);
			Socket pSocket = new Socket(localEndPoint.Address.AddressFamily, SocketType.Dgram, ProtocolType.Udp);
			try
			{
				// Bind to the host's IP
				pSocket.Bind(localEndPoint);
			}
			catch
			{
				pSocket.Dispose();
				return null;
			}

			return pSocket;
		}

		public static IPEndPoint GetASIEndPoint(IPAddress address)
		{
			return new IPEndPoint(address, IntellECAT_LISTENING_PORT);
		}

		/// <summary>
		/// ERROR_NONE maps to an empty string. Codes without a case, including ERROR_NO_RESPONSE
		/// and device error codes, fall to the default, so -2 gives "Error Code -2".
		/// </summary>
		public static string GetErrorMessage(int errorCode)
		{
			switch (errorCode)
			{
				case ERROR_NONE: return "";
				case ERROR_DEVICE_OFFLINE: return "Master Device Offline";
				case ERROR_CHECKSUM_MISMATCH: return "Checksum Mismatch";
				case ERROR_FILE_LOAD: return "Failed to load file";
				case ERROR_DOWNLOAD: return "Download to Device Failed";
				case ERROR_UPLOAD: return "Upload from Device Failed";
				case ERROR_UNSUPPORTED_VERSION: return "Unknown or unsupported version";
				case 1005: return "RAM Size exceeds maximum for platform";
				default: return $"Error Code {errorCode}";
			}
		}
	}
}
