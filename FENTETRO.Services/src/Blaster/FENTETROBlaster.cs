/*
 * Drives an IR blaster over an IDataComm link by framing each request as a 4-byte header, a 2-byte
 * big-endian length and a command byte followed by parameters. Public operations build a frame
 * with CreateBlasterCommand and pass it to ExecuteCommandWithOptions. That method writes the frame
 * under _lockDataWrite through Blast and WriteData, then waits in WaitForReply until the link's
 * DataAvailableEvent or a one-shot timer sets _dataReady. The reply's status byte at index 1 is
 * mapped by GetStatusCode, and any payload is sliced out by CheckReturnPacket. A successful
 * non-macro send sets the stop-IR flag, which StopIR, WakeUp and any non-null ReadData clear
 * again.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using System.Linq;

using FENTETRO.NevoCommon.Diagnostic;

namespace FENTETRO.Services.Blaster
{
	public class FENTETROBlaster : IDisposable
	{
		#region Enums

		/// <summary>
		/// Stays Invalid until SetDataComm attaches a link and sets Normal; becomes Locked only
		/// while _checkBlockStatus is on and a status byte has its 0x80 bit set.
		/// </summary>
		public enum BlasterLockStatus
		{
			Invalid = 0,
			Normal,
			Locked
		}
		/// <summary>
		/// GetStatusCode maps the low seven bits of a status byte, 0 to 10, onto SUCCEEDED through
		/// INVALID_LEARNCODEID, and any other value stays UNKOWN_ERROR. NOVALIDCONNECTION is
		/// assigned by ExecuteCommandWithOptions when no attempt gets a reply.
		/// </summary>
		public enum BlasterReturnStatusCode
		{
			UNKOWN_ERROR = 0,
			SUCCEEDED,
			INVALID_DEVICE_CODE,
			INVALID_DEVICE_TYPE,
			INVALID_KEY_CODE,
			BAD_FDRA,
			OUT_OF_MEMORY,
			LEARNING_ERROR_TIMEOUT,
			INVALID_DATA_PACKET_FORMAT,
			DOWNLOAD_CODE_ALREADY_EXIST,
			LOW_VOLTAGE,
			INVALID_LEARNCODEID,
			NOVALIDCONNECTION
		}

		/// <summary>
		/// MasterReset turns these into the mode bytes 1, 2 and 3 that follow the reset command
		/// byte.
		/// </summary>
		public enum MasterResetCommand
		{
			ClearAll = 0,
			ClearLearnedCodes,
			ClearUpgradeAndLeanredCodes
		}

		/// <summary>
		/// Option bits of the command option byte a blaster's Blast gets: wait for the reply, and
		/// keep the reply stored before the send (for a command whose answer may already be in).
		/// </summary>
		[Flags]
		public enum CommandOptions : byte
		{
			NoOptions = 0x00,
			WaitForReply = 0x01,
			KeepPreviousReply = 0x02
		}

		/// <summary>
		/// First byte of a StopIR status: the IR went out (followed by the status, 0 = done).
		/// </summary>
		public enum ReturnStatusCode : byte
		{
			IRSent = 0x01
		}

		#endregion Enums

		/// <summary>
		/// Two bytes long, which is the exact length DeleteLearnedCode, LearnAndSave,
		/// LearnAndUpload and SendIrPattern require of a learn code id.
		/// </summary>
		public static byte[] NEVO_LEARN_CODEID = new byte[2] { 0x03, 0x64 };

		// Command Header for OEM's Androind Nevo Remote on Linux
		static readonly byte[] OEMQSIRBLASTERHEADER = new byte[4] { (byte)'@', 0x41, 0x42, 0x43 };
		static readonly byte[] QSIRBLASTERHEADER = new byte[4] { (byte)'J', (byte)'S', (byte)'P', (byte)'V' };

		public const byte NEVO_KEYFLAG_LEARNED_CODE = 0x10;
		public const byte NEVO_KEYFLAG_MACRO_ON = 0x80;
		public const byte NEVO_KEYFLAG_STORED_LEARNED_CODE = 0x20;

		/// <summary>
		/// A status byte carries the status in its low seven bits and the lock flag in its top bit:
		/// 0x85 masks to 5, OUT_OF_MEMORY, and also marks the blaster Locked when lock checking is
		/// on.
		/// </summary>
		private const byte QS_IRBLASTER_STATUSCODEMASK = 0x7F;
		private const byte QS_IRBLASTER_REACHEDLIMIT = 0x80;

		/// <summary>
		/// Option bit tested by Blast: when it is set the wake-up write is skipped. The value 9
		/// used by SendKey and SendIrPattern leaves it clear, while 20 used by StopIR sets it (20 =
		/// 16 + 4).
		/// </summary>
		private const byte NEVOCOMMANDOPTION_NOWAKEUP = 4;
		/// <summary>
		/// Passed by Execute as its whole option byte; with bit 4 clear, each Execute call still
		/// wakes a local blaster first.
		/// </summary>
		private const byte NEVOCOMMANDOPTION_NOREPLY = 16;
	
		public const int DefaultStopIRRetryCount = 3;
		public const int COMMAND_PROCESS_TIME = 131;
		/// <summary>
		/// Reply timeout used by Execute-based commands and, through WaitForBlasterTimeout, by
		/// macro sends in SendKey.
		/// </summary>
		public const int WAIT_FOR_BLASTER_TIMEOUT = 5500;
		public const int WAIT_FOR_BLASTER_SHORTTIMEOUT = 1000;//adding 1 second as local we always return fast
		public const byte BLASTERDOWNLOD_RESETFLAG = 0xFE;
		public const byte BLASTERDOWNLOAD_NORMALFLAG = 1;
		public const int BLAST_WAIT_DELAY = 20;

		public const int RET_PACKET_RECORD_LENGTH = 0; // no extra record length if it is
		protected const int REC_LENGTH_SIZE = 2;

		public const int ShortSleepInterval = 10;
		public const int LongSleepInterval = 1000;
		public const int ThresholdReadReply = 150;
		public const int SendIRMacroDelay = 250;
		public const int StopIRDelay = 100;
		public const string BLASTERDOWNLOAD_RESETCODESET = "R0000";

		/// <summary>
		/// A single zero byte, written by WakeUp and also sent as the StopIR command.
		/// </summary>
		public readonly byte[] NEVO_CMD_WAKEUP = new byte[1];
		public const int SIZE_OF_NEVOCMDPREFIX = 4;
		public const int MaxIRBlastDuration = 30000;
		public const int BlasterWakeupDelay = 20;

		public BlasterLockStatus CurrentBlasterLockStatus { get { return _currentBlasterLockStatus; } }

		/// <summary>
		/// The delegate is stored once so SetDataComm can later remove the very instance it added.
		/// The timer is created dormant before SetDataComm runs, because SetDataComm calls
		/// GetVersion, whose wait does nothing while the timer is null.
		/// </summary>
		public FENTETROBlaster(IDataComm dataComm)
		{
			_dataAvailable = DataAvailableEvent;

			_timerWaitForReply = new Timer(new TimerCallback(Timer_Elapsed), 0, Timeout.Infinite, Timeout.Infinite);

			SetDataComm(dataComm);
		}

		/// <summary>
		/// Copied by AddCommandPrefix into the first four bytes of every frame CreateBlasterCommand
		/// builds.
		/// </summary>
		protected byte[] _blasterCommandHeader = OEMQSIRBLASTERHEADER;

		/// <summary>
		/// Turned on only for the duration of DownLoadDeviceToFDRA, so that GetStatusCode updates
		/// the lock status from those replies alone.
		/// </summary>
		protected bool _checkBlockStatus;

		protected BlasterLockStatus _currentBlasterLockStatus;

		protected DataAvailableHandler _dataAvailable;

		/// <summary>
		/// Reset by WriteData before each write and set by DataAvailableEvent, Timer_Elapsed and
		/// Dispose; WaitForEvent blocks on it.
		/// </summary>
		protected AutoResetEvent _dataReady = new AutoResetEvent(false);

		private int _blasterIdleStartTime = (-30000);
		private int _blasterIdleTimeout = 30000;

		protected IDataComm _dataComm;
		protected BlasterType _blasterType = BlasterType.PCSimulation;

		/// <summary>
		/// Set after a successful non-macro send and cleared by WakeUp, by any non-null ReadData
		/// and by a StopIR that gets a reply.
		/// </summary>
		protected bool _bNeedStopIR;

		/// <summary>
		/// True when the link's CommType is Serial; only then does WakeUp write anything, and it
		/// also picks the retry sleep and the StopIR retry count.
		/// </summary>
		protected bool _isLocalIRBlaster;
		protected bool _isValid = false;

		protected string _firmwareVersion = string.Empty;
		protected BlasterReturnStatusCode _lastReturnStatusCode = BlasterReturnStatusCode.SUCCEEDED;
		/// <summary>
		/// Held by ExecuteCommandWithOptions around the initial drain and each send-and-wait
		/// attempt, so another thread's write cannot take this command's reply.
		/// </summary>
		protected object _lockDataWrite = new object();

		private const int NEVO_BLASTER_WAKEUP_DELAY = 20; //  delay after wake up
		protected const int NEVO_BLASTER_WAKEUP_TIMEOUT = 30000;

		protected string _name = string.Empty;

		/// <summary>
		/// When false, SendKey handles non-macro keys as macro keys and waits for a reply.
		/// </summary>
		protected bool _supportSendIR = true;

		protected const int NEVO_BLASTER_STOP_IR_DELAY = 100; // delay after stopIR

		protected const int NEVO_BLASTER_BUFFER_SIZE = 1024;
		protected const int NEVO_BLASTER_LEARN_TIMEOUT = 5000; // learn timeout is 5 seconds
		protected const int NEVO_BLASTER_READ_TIMEOUT = 1000; //read return code timeout value
		protected const int NEVO_BLASTER_KEYINQUIRY_RETRY = 5;

		protected const int NEVO_BLASTER_STOPIR_TIMEOUT = 500; // timeout for StopIR response

		protected const int StopIRRetryForLocal = 3;

		protected int _stopIRRetryCount = DefaultStopIRRetryCount;
		protected const int NEVO_CMD_MINIMUM_LENGTH = 3;

		protected const int NEVO_DEVICETYPENUMBER_LENGTH = 2;

		// OEM's Android Command Codes
		protected const byte NEVO_CMD_SENDKEY = 1;
		protected const byte NEVO_CMD_GETKEYMAP = 2;
		protected const byte NEVO_CMD_GETNEXTDEVICE = 3;
		protected const byte NEVO_CMD_GETPREVDEVICE = 4;
		protected const byte NEVO_CMD_LEANRANDSAVE = 5;
		protected const byte NEVO_CMD_DELETELEARNEDCODE = 6;
		protected const byte NEVO_CMD_MASTERRESET = 9;
		protected const byte NEVO_CMD_GETFIRSTDEVICE = 10;
		protected const byte NEVO_CMD_GETVERSION = 11;
		protected const byte NEVO_CMD_DELETEDOWNLOADCODE = 12;
		protected const byte NEVO_CMD_LEARNANDUPLOAD = 18;
		protected const byte NEVO_CMD_SENDIRPATTERN = 16;
		protected const byte NEVO_CMD_LISTALLUPGRADECODES = 17;
		protected const byte NEVO_CMD_DOWNLOADDEVICETOFDRA = 34;

		protected const int NEVO_CMD_LEARN_LENGTH = 2;

		// Master Reset Modes
		protected const byte MASTERRESET_CLEARRAM = 1;
		protected const byte MASTERRESET_CLEARLEARNCODES = 2;
		protected const byte MASTERRESET_CLEARLEARNANDUPGRADECODES = 3;

		// Return Status Codes

		protected const byte NEVO_BLASTER_STATUS_SUCCESS = 0;
		protected const byte NEVO_BLASTER_STATUS_INVALIDDEVICECODE = 1;
		protected const byte NEVO_BLASTER_STATUS_INVALIDDEVICETYPE = 2;
		protected const byte NEVO_BLASTER_STATUS_INVALIDKEYCODE = 3;
		protected const byte NEVO_BLASTER_STATUS_BADFDRA = 4;
		protected const byte NEVO_BLASTER_STATUS_OUTOFMEMORY = 5;
		protected const byte NEVO_BLASTER_STATUS_LEARNINGERRORTIMEOUT = 6;
		protected const byte NEVO_BLASTER_STATUS_DATAPACKETFORMATERROR = 7;
		protected const byte NEVO_BLASTER_STATUS_DOWNLOADCODEALREADYEXIST = 8;
		protected const byte NEVO_BLASTER_STATUS_LOWVOLTAGE = 9;
		protected const byte NEVO_BLASTER_STATUS_INVALIDLEARNCODEID = 10;
		protected const byte NEVO_BLASTER_STATUS_UNKNOWNERROR = 0xFF;

		// return packet record length bytes in receive packet
		public virtual int RET_PACKET_STATUS_BIT => 1;

		/// <summary>
		/// A reply is laid out as a length byte, a status byte and then payload, so two bytes is
		/// the smallest reply CheckReturnPacket and CheckReturnPacketStatus accept.
		/// </summary>
		public virtual int RET_PACKET_STATUS_LENGTH => 2;

		public BlasterType BlasterType
		{
			get { return _blasterType; }
			set { _blasterType = value; }
		}

		public IDataComm DataComm { get { return _dataComm; } }

		public string FirmwareVersion { get { return _firmwareVersion; } }

		public int getBlasterIdleTimeout
		{
			get { return _blasterIdleTimeout; }
			protected set { _blasterIdleTimeout = value; }
		}

		public bool IsLocalBlaster { get { return _isLocalIRBlaster; } }

		public bool IsValid
		{
			get { return _isValid; }
			protected set { _isValid = value; }
		}

		public BlasterReturnStatusCode LastReturnStatusCode
		{
			get { return _lastReturnStatusCode; }
			protected set { _lastReturnStatusCode = value; }
		}

		/// <summary>
		/// The setter discards its value, so Name returns _name, which nothing in this class
		/// changes from empty.
		/// </summary>
		public virtual string Name
		{
			get { return _name; }
			set { }
		}

		public bool RequiresStopIr { get { return _bNeedStopIR; } protected set { _bNeedStopIR = value; } }

		/// <summary>
		/// A local blaster waits SleepInterval (100 ms by default) between retries; any other link
		/// waits 10 ms.
		/// </summary>
		protected int RetrySleepInterval { get { return _isLocalIRBlaster ? SleepInterval : ShortSleepInterval; } }

		public int StopIrTimeout { get { return NEVO_BLASTER_STOPIR_TIMEOUT; } }

		protected byte[] StopIrCommand { get { return NEVO_CMD_WAKEUP; } }

		public virtual int SleepInterval => 100;

		protected virtual int WaitForBlasterTimeout => WAIT_FOR_BLASTER_TIMEOUT;

		public int WakeupDelay { get { return NEVO_BLASTER_WAKEUP_DELAY; } }

		public int BlasterIdleStartTime { get { return _blasterIdleStartTime; } protected set { _blasterIdleStartTime = value; } }

		public virtual bool IRKeepAlive
		{
			get { return _irKeepAlive; }
			set { _irKeepAlive = value; }
		}

		protected bool _irKeepAlive = false;

		/// <summary>
		/// Runs on a pool thread when the timer armed by WaitForEvent fires, and sets _dataReady to
		/// end that wait.
		/// </summary>
		void Timer_Elapsed(object state)
		{
			Debug.WriteLine("Timed Out on WaitForEvent");
			_dataReady.Set();
		}

		/// <summary>
		/// A null or too-short buffer is left untouched and still yields true; only an exception
		/// from the copy yields false.
		/// </summary>
		protected bool AddCommandPrefix(byte[] buffer)
		{
			bool b = true;

			if (buffer != null && buffer.Length >= _blasterCommandHeader.Length)
			{
				try
				{
					Array.Copy(_blasterCommandHeader, 0, buffer, 0, _blasterCommandHeader.Length);
				}
				catch (Exception e)
				{
					Debug.WriteLine(e.ToString());
					b = false;
				}
			}
			return b;
		}

		/// <summary>
		/// Sends the frame as is, first waking a local blaster unless option bit 4 is set. A failed
		/// write, a null or empty command, or an exception leaves the result false and disconnects
		/// the link.
		/// </summary>
		protected virtual bool Blast(List<byte> cmd, byte commandOptions)
		{
			bool b = false;

			try
			{
				if (_dataComm != null && cmd != null && cmd.Count > 0)
				{
					if ((commandOptions & NEVOCOMMANDOPTION_NOWAKEUP) == 0)
					{
						Logger.DebugWriteLine("Sending Wakeup command...");
						WakeUp();
					}

					Logger.DebugWriteLine("Blast....");
					b = WriteData(cmd.ToArray());
				}
			}
			catch (Exception e)
			{
				Debug.WriteLine(e.ToString());
			}
			finally
			{
				if (!b)
				{
					Logger.DebugWriteLine("failed to write data to blaster...");
					if (_dataComm != null)
						_dataComm.Disconnect();
				}
			}
			return b;
		}

		protected void CheckBlasterLockStatus(byte statusCode)
		{
			if ((statusCode & QS_IRBLASTER_REACHEDLIMIT) == QS_IRBLASTER_REACHEDLIMIT)
				_currentBlasterLockStatus = BlasterLockStatus.Locked;
			else
				_currentBlasterLockStatus = BlasterLockStatus.Normal;
		}

		/// <summary>
		/// Succeeds when the reply has at least two bytes and its raw status byte is 0, so a status
		/// with the 0x80 lock bit fails here. Payload length is the length byte minus one, capped
		/// at what was received. For example, [4, 0, A, B, C] gives A, B, C, and [9, 0, A, B] is
		/// capped to A, B. A two-byte reply succeeds and leaves data untouched.
		/// </summary>
		protected virtual bool CheckReturnPacket(List<byte> packet, List<byte> data)
		{
			bool b = false;
			if (packet != null && packet.Count >= RET_PACKET_STATUS_LENGTH && packet[RET_PACKET_STATUS_BIT] == NEVO_BLASTER_STATUS_SUCCESS)
			{
				b = true;
				if (packet.Count > RET_PACKET_STATUS_LENGTH)
				{
					int i = packet[0] - 1;
					if (i > (packet.Count - RET_PACKET_STATUS_LENGTH))
					{
						Logger.DebugWriteLine("Return packet size is large than in the return packet: " + i + " - " + (packet.Count - RET_PACKET_STATUS_LENGTH));
						i = packet.Count - RET_PACKET_STATUS_LENGTH;
					}
					data.Clear();
					data.AddRange(packet.GetRange(RET_PACKET_STATUS_LENGTH, i));
				}
			}
			return b;
		}

		/// <summary>
		/// Same acceptance test as CheckReturnPacket, without copying any payload.
		/// </summary>
		protected bool CheckReturnPacketStatus(List<byte> packet)
		{
			bool b = false;
			if (packet != null && packet.Count >= RET_PACKET_STATUS_LENGTH && packet[RET_PACKET_STATUS_BIT] == NEVO_BLASTER_STATUS_SUCCESS)
			{
				b = true;
			}
			return b;
		}

		/// <summary>
		/// The length field counts the command byte plus all parameter bytes. For one 2-byte
		/// parameter it is 3 and the frame is 9 bytes: header, 0x00, 0x03, command, p0, p1. With no
		/// parameters, as in GetVersion, the frame is 7 bytes. A null parameter list throws before
		/// the try block, and an exception inside it yields an empty list, which Blast then
		/// rejects.
		/// </summary>
		protected virtual List<byte> CreateBlasterCommand(byte command, List<List<byte>> listOfParams)
		{
			List<byte> list = new List<byte>();
			short defaultVal = 0;
			for (int i = 0; i < listOfParams.Count; i++)
				defaultVal += (short)listOfParams[i].Count;
			byte[] buf = null;

			try
			{
				defaultVal++;
				buf = new byte[SIZE_OF_NEVOCMDPREFIX + 2 + defaultVal];
				if (AddCommandPrefix(buf))
				{
					int index = SIZE_OF_NEVOCMDPREFIX;
					buf[index++] = (byte)((defaultVal >> 8) & 0x00FF); //high byte
					buf[index++] = (byte)(defaultVal & 0x00FF); //low byte
					buf[index++] = command;
					for (int j = 0; j < listOfParams.Count; j++)
					{
						List<byte> data = listOfParams[j];
						Array.Copy(data.ToArray(), 0, buf, index, data.Count);
						index += data.Count;
					}
				}
				list.AddRange(buf);
			}
			catch (Exception e)
			{
				Debug.WriteLine(e.ToString());
				buf = null;
			}
			return list;
		}

		/// <summary>
		/// Stops and frees the timer first, then sets _dataReady so a thread blocked in
		/// WaitForEvent returns at once, and disposes the link if one is still set.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			if (disposing)
			{
				try
				{
					if (_timerWaitForReply != null)
					{
						_timerWaitForReply.Change(Timeout.Infinite, Timeout.Infinite);
						_timerWaitForReply.Dispose();
						_timerWaitForReply = null;
					}

					if (_dataReady != null)
						_dataReady.Set();

					if (this.DataComm != null)
					{
						this.DataComm.Dispose();
					}
				}
				catch (Exception e)
				{
					Debug.WriteLine(e.ToString());
				}
			}
		}

		protected bool ExecuteAndVerifyResponseStatus(List<byte> command)
		{
			List<byte> returnCode = new List<byte>();
			return ExecuteAndVerifyResponseStatusList(command, returnCode);
		}

		/// <summary>
		/// Succeeds only when Execute gets a reply and its masked status is SUCCEEDED; the reply is
		/// left in returnCode.
		/// </summary>
		protected bool ExecuteAndVerifyResponseStatusList(List<byte> command, List<byte> returnCode)
		{
			bool b = false;
			if (Execute(command, WAIT_FOR_BLASTER_TIMEOUT, returnCode))
				b = (GetResponseStatus(returnCode) == BlasterReturnStatusCode.SUCCEEDED);
			return b;
		}

		/// <summary>
		/// A null data array sends the command with no parameters. Success needs a reply with raw
		/// status 0, and any payload lands in results.
		/// </summary>
		protected virtual bool ExecuteCommand(byte command, byte[] data, List<byte> results)
		{
			bool b = false;
			List<List<byte>> listOfParams = new List<List<byte>>();

			if (data != null)
			{
				List<byte> list = new List<byte>();
				list.AddRange(data);
				listOfParams.Add(list);
			}

			List<byte> list2 = CreateBlasterCommand(command, listOfParams);
			List<byte> list3 = new List<byte>();
			if (Execute(list2, WAIT_FOR_BLASTER_TIMEOUT, list3))
				b = CheckReturnPacket(list3, results);
			return b;
		}

		/// <summary>
		/// The initial ReadData drains bytes left over from earlier traffic, which also clears the
		/// stop-IR flag if any arrive. Each attempt sends the command and, when responseTimeout is
		/// above zero, waits. Any non-null reply counts as success whatever its status, which is
		/// stored in LastReturnStatusCode. With a zero timeout a successful write is enough. A
		/// failed attempt sleeps, disconnects immediately and retries, so three failures mean three
		/// sends before the final Disconnect(true).
		/// </summary>
		protected virtual bool ExecuteCommandWithOptions(List<byte> command, byte commandOptions, int maxSendRetryCount, bool disconnect, int responseTimeout, List<byte> response)
		{
			bool b = false;
			if (command != null && command.Count > 0)
			{
				int i = 0;

				byte[] result = null;

				// just in case of device is busy to receive the data, clear it before do request
				lock (_lockDataWrite) ReadData();

				try
				{
					for (; i < maxSendRetryCount; i++)
					{
						lock (_lockDataWrite)///doing this to make sure no other thread can write, we do read but not using read function
						{
							try
							{
								b = Blast(command, commandOptions);
								if (b && responseTimeout > 0)
								{
									result = WaitForReply(responseTimeout);
									if (result != null)
									{
										Logger.DebugWriteLine("Received reply data: " + result.Length);
										response.AddRange(result);
										LastReturnStatusCode = GetResponseStatus(response);
									}
									b = result != null;
								}
								if (b)
								{
									break;
								}

								Debug.WriteLine("Retry ExecuteCommand... ");
								Thread.Sleep(RetrySleepInterval);
								// Dropping the link between attempts lets the next Blast start on
								// a fresh connection.
								Disconnect(true);
							}
							catch (Exception e)
							{
								Debug.WriteLine(e.ToString());
							}
						}
					}
					// The link is closed after the call when the caller asks for it, and always
					// after a failure; only a failure closes it immediately.
					if (disconnect || (!b))
						Disconnect(!b);
					if (!b)
						LastReturnStatusCode = BlasterReturnStatusCode.NOVALIDCONNECTION;
				}
				catch (Exception e)
				{
					Debug.WriteLine(e.ToString());
				}
			}
			return b;
		}

		/// <summary>
		/// Accepts only a payload of exactly two bytes, read big-endian, so [0x01, 0x2C] gives 300.
		/// Any failure or other payload length returns 0.
		/// </summary>
		protected short GetDeviceCode(byte command, byte[] deviceTypeNum)
		{
			short n = 0;
			List<byte> results = new List<byte>();

			if (ExecuteCommand(command, deviceTypeNum, results) && results != null && results.Count > 0 && (results.Count == 2))
				n = (short)(((results[0] & 0xFF) << 8) | (results[1] & 0xFF));
			return n;
		}

		/// <summary>
		/// Masks off the lock bit before matching, so 0x83 gives INVALID_KEY_CODE. A raw 0xFF masks
		/// to 0x7F, which matches no case and stays UNKOWN_ERROR. The lock status is only touched
		/// while _checkBlockStatus is set.
		/// </summary>
		protected BlasterReturnStatusCode GetStatusCode(byte code)
		{
			BlasterReturnStatusCode blasterStatusCode = BlasterReturnStatusCode.UNKOWN_ERROR;
			switch ((byte)(code & QS_IRBLASTER_STATUSCODEMASK))
			{
				case NEVO_BLASTER_STATUS_SUCCESS:
					blasterStatusCode = BlasterReturnStatusCode.SUCCEEDED;
					break;
				case NEVO_BLASTER_STATUS_INVALIDDEVICECODE:
					blasterStatusCode = BlasterReturnStatusCode.INVALID_DEVICE_CODE;
					break;
				case NEVO_BLASTER_STATUS_INVALIDDEVICETYPE:
					blasterStatusCode = BlasterReturnStatusCode.INVALID_DEVICE_TYPE;
					break;
				case NEVO_BLASTER_STATUS_INVALIDKEYCODE:
					blasterStatusCode = BlasterReturnStatusCode.INVALID_KEY_CODE;
					break;
				case NEVO_BLASTER_STATUS_BADFDRA:
					blasterStatusCode = BlasterReturnStatusCode.BAD_FDRA;
					break;
				case NEVO_BLASTER_STATUS_OUTOFMEMORY:
					blasterStatusCode = BlasterReturnStatusCode.OUT_OF_MEMORY;
					break;
				case NEVO_BLASTER_STATUS_LEARNINGERRORTIMEOUT:
					blasterStatusCode = BlasterReturnStatusCode.LEARNING_ERROR_TIMEOUT;
					break;
				case NEVO_BLASTER_STATUS_DATAPACKETFORMATERROR:
					blasterStatusCode = BlasterReturnStatusCode.INVALID_DATA_PACKET_FORMAT;
					break;
				case NEVO_BLASTER_STATUS_DOWNLOADCODEALREADYEXIST:
					blasterStatusCode = BlasterReturnStatusCode.DOWNLOAD_CODE_ALREADY_EXIST;
					break;
				case NEVO_BLASTER_STATUS_LOWVOLTAGE:
					blasterStatusCode = BlasterReturnStatusCode.LOW_VOLTAGE;
					break;
				case NEVO_BLASTER_STATUS_INVALIDLEARNCODEID:
					blasterStatusCode = BlasterReturnStatusCode.INVALID_LEARNCODEID;
					break;
			}

			if (_checkBlockStatus)
			{
				CheckBlasterLockStatus(code);
			}

			return blasterStatusCode;
		}

		/// <summary>
		/// Any non-null read clears the stop-IR flag; this is the only place a reply from the
		/// blaster does so.
		/// </summary>
		protected virtual byte[] ReadData()
		{
			byte[] bytes = _dataComm.ReadBytes();
			if (bytes != null)
			{
				Logger.DebugWriteLine("ReadData: " + bytes.Length + " bytes");
				if (RequiresStopIr)
				{
					SetRequiresStopIr(false);
				}
			}
			return bytes;
		}

		protected void SetRequiresStopIr(bool flag)
		{
			_bNeedStopIR = flag;
		}

		/// <summary>
		/// Arms the one-shot timer for the same span as WaitOne's own timeout and disarms it
		/// afterwards, so the wait ends on data, on the timer or on the timeout. With no timer,
		/// which is the state after Dispose, it returns at once, and exceptions are swallowed.
		/// </summary>
		protected virtual void WaitForEvent(int miliSeconds)
		{
			if (_timerWaitForReply != null)
			{
				try
				{
					_timerWaitForReply.Change(miliSeconds, Timeout.Infinite);
					_dataReady.WaitOne(miliSeconds);
					_timerWaitForReply.Change(Timeout.Infinite, Timeout.Infinite);
				}
				catch
				{

				}
			}
		}

		protected virtual bool WriteData(byte[] data)
		{
			bool success = false;

			try
			{
				// Clears a Set left over from an earlier reply or a late timer tick, so the coming
				// wait ends only for this command's reply or timeout.
				_dataReady.Reset();
				if (_dataComm != null && data != null)
				{
					success = _dataComm.WriteBytes(data);
				}
			}
			catch (Exception e)
			{
				Debug.WriteLine(e.ToString());
			}
			return success;
		}

		/// <summary>
		/// Hooked to the link by SetDataComm; it wakes whichever thread is blocked in WaitForEvent.
		/// </summary>
		public virtual void DataAvailableEvent(object sender)
		{
			Logger.DebugWriteLine("data available...");
			if (_dataReady != null)
				_dataReady.Set();
		}

		public virtual bool DeleteDownloadCode(byte[] deviceTypeNum)
		{
			List<byte> results = new List<byte>();

			return ExecuteCommand(NEVO_CMD_DELETEDOWNLOADCODE, deviceTypeNum, results);
		}

		/// <summary>
		/// An id that is null or not exactly two bytes returns false without sending anything;
		/// otherwise the reply's masked status must be SUCCEEDED.
		/// </summary>
		public virtual bool DeleteLearnedCode(byte[] learnCodeId)
		{
			bool b = false;

			if (learnCodeId != null && learnCodeId.Length == NEVO_CMD_LEARN_LENGTH)
			{
				List<List<byte>> listOfParams = new List<List<byte>>();
				List<byte> list = new List<byte>();

				list.AddRange(learnCodeId);
				listOfParams.Add(list);
				list = CreateBlasterCommand(NEVO_CMD_DELETELEARNEDCODE, listOfParams);
				b = ExecuteAndVerifyResponseStatus(list);
			}
			return b;
		}

		public virtual void Disconnect()
		{
			if (_dataComm != null)
				_dataComm.Disconnect(false);
		}

		public virtual void Disconnect(bool immediately)
		{
			if (_dataComm != null)
				_dataComm.Disconnect(immediately);
		}

		/// <summary>
		/// Disconnects and drops the link reference before Dispose(true) stops the timer and
		/// releases any waiter.
		/// </summary>
		public void Dispose()
		{
			Disconnect();
			_dataComm = null;
			Dispose(true);
		}

		public virtual bool Connect()
		{
			return _dataComm == null ? false : _dataComm.Connect();
		}

		/// <summary>
		/// The payload is the device type and number followed by the data. Lock checking is on for
		/// this call only, so a reply status of 0x88 reports DOWNLOAD_CODE_ALREADY_EXIST, which
		/// counts as success, and also marks the blaster Locked.
		/// </summary>
		public virtual bool DownLoadDeviceToFDRA(byte[] deviceTypeNum, byte[] data)
		{
			bool b = false;
			if (deviceTypeNum != null && data != null)
			{
				List<List<byte>> listOfParams = new List<List<byte>>();
				List<byte> list = new List<byte>();

				list.AddRange(deviceTypeNum);
				listOfParams.Add(list);
				list = new List<byte>();
				list.AddRange(data);
				listOfParams.Add(list);
				list = CreateBlasterCommand(NEVO_CMD_DOWNLOADDEVICETOFDRA, listOfParams);
				_checkBlockStatus = true;
				try
				{
					b = ExecuteAndVerifyResponseStatus(list);
					if (!b && LastReturnStatusCode == BlasterReturnStatusCode.DOWNLOAD_CODE_ALREADY_EXIST)
						b = true;
				}
				catch (Exception e)
				{
					Debug.WriteLine(e.ToString());
				}
				_checkBlockStatus = false;
			}
			return b;
		}

		/// <summary>
		/// Makes a single attempt with option byte 16, which leaves bit 4 clear so a local blaster
		/// is woken, and always disconnects afterwards.
		/// </summary>
		public bool Execute(List<byte> command, int responseTimeout, List<byte> response)
		{
			return ExecuteCommandWithOptions(command, NEVOCOMMANDOPTION_NOREPLY, 1, true, responseTimeout, response);
		}

		/// <summary>
		/// Get first device code for a given device type;
		/// </summary>
		/// <param name="deviceType"></param>
		/// <returns></returns>
		public short getFirstDeviceCode(byte deviceType)
		{
			return GetDeviceCode(NEVO_CMD_GETFIRSTDEVICE, new byte[] { deviceType });
		}

		/// <summary>
		/// Returns the reply payload; a failed command also returns an empty list.
		/// </summary>
		public virtual List<byte> GetKeyMap(byte[] deviceTypeNum)
		{
			List<byte> results = new List<byte>();
			ExecuteCommand(NEVO_CMD_GETKEYMAP, deviceTypeNum, results);
			return results;
		}

		public short GetNextDeviceCode(byte[] deviceTypeNum)
		{
			return GetDeviceCode(NEVO_CMD_GETNEXTDEVICE, deviceTypeNum);
		}

		public short GetPreviousDeviceCode(byte[] deviceTypeNum)
		{
			return GetDeviceCode(NEVO_CMD_GETPREVDEVICE, deviceTypeNum);
		}

		/// <summary>
		/// Needs at least two bytes and reads the status at index 1; through GetStatusCode it may
		/// also update the lock status.
		/// </summary>
		public BlasterReturnStatusCode GetResponseStatus(List<byte> returnCode)
		{
			BlasterReturnStatusCode blasterStatusCode = BlasterReturnStatusCode.UNKOWN_ERROR;
			if (returnCode != null && returnCode.Count >= (RET_PACKET_STATUS_BIT + 1)) // we get return code
				blasterStatusCode = GetStatusCode(returnCode[RET_PACKET_STATUS_BIT]);
			return blasterStatusCode;
		}

		/// <summary>
		/// Waits up to 1000 ms and decodes everything after the length and status bytes as ASCII,
		/// so [n, 0, '1', '.', '2'] gives "1.2". Success also marks the blaster valid. A failed
		/// command returns null and keeps the previous firmware version.
		/// </summary>
		public virtual string GetVersion()
		{
			string str = null;
			List<List<byte>> listOfParams = new List<List<byte>>();
			List<byte> list = CreateBlasterCommand(NEVO_CMD_GETVERSION, listOfParams);
			List<byte> data = new List<byte>();
			bool b = false;

			if (Execute(list, NEVO_BLASTER_READ_TIMEOUT, data))
				b = (GetResponseStatus(data) == BlasterReturnStatusCode.SUCCEEDED);

			if (b)
			{
				try
				{
					str = Encoding.ASCII.GetString(data.ToArray(), 2, data.Count - 2);
					_firmwareVersion = str;
					_isValid = true;
				}
				catch (Exception e)
				{
					Debug.WriteLine(e.ToString());
					_firmwareVersion = "";
				}
			}
			return str;
		}

		/// <summary>
		/// Waits up to the 5000 ms learn timeout; success needs raw status 0, and the payload is
		/// discarded.
		/// </summary>
		public virtual bool LearnAndSave(byte[] learnCodeId)
		{
			bool b = false;

			if (learnCodeId != null && learnCodeId.Length == NEVO_CMD_LEARN_LENGTH)
			{
				List<List<byte>> listOfParams = new List<List<byte>>();
				List<byte> list = new List<byte>();

				list.AddRange(learnCodeId);
				listOfParams.Add(list);
				list = CreateBlasterCommand(NEVO_CMD_LEANRANDSAVE, listOfParams);
				List<byte> result = new List<byte>();

				if (Execute(list, NEVO_BLASTER_LEARN_TIMEOUT, result))
				{
					List<byte> data = new List<byte>();
					b = CheckReturnPacket(result, data);
				}
			}
			return b;
		}

		/// <summary>
		/// Returns the learned payload, which is empty for a bare two-byte success reply, or null
		/// when the id is rejected or the command fails.
		/// </summary>
		public virtual List<byte> LearnAndUpload(byte[] learnCodeId)
		{
			// it will return learned data
			List<byte> lstReturn = null;

			if (learnCodeId != null && learnCodeId.Length == NEVO_CMD_LEARN_LENGTH)
			{
				List<List<byte>> listOfParams = new List<List<byte>>();
				List<byte> list = new List<byte>();

				list.AddRange(learnCodeId);
				listOfParams.Add(list);
				list = CreateBlasterCommand(NEVO_CMD_LEARNANDUPLOAD, listOfParams);
				List<byte> result = new List<byte>();
				if (Execute(list, NEVO_BLASTER_LEARN_TIMEOUT, result))
				{
					List<byte> data = new List<byte>();
					if (CheckReturnPacket(result, data))
						lstReturn = data;
				}
			}
			return lstReturn;
		}

		/// <summary>
		/// The payload is a count N followed by N big-endian codes and must be exactly 2N+1 bytes
		/// long. For example, [2, 0x00, 0x10, 0x01, 0x00] gives 16 and 256. A zero count or any
		/// other length yields an empty list.
		/// </summary>
		public virtual List<short> ListAllUpgradeCodes()
		{
			List<short> lstUC = new List<short>();
			List<List<byte>> listOfParams = new List<List<byte>>();
			List<byte> list = CreateBlasterCommand(NEVO_CMD_LISTALLUPGRADECODES, listOfParams);
			List<byte> result = new List<byte>();
			if (Execute(list, WAIT_FOR_BLASTER_TIMEOUT, result))
			{
				List<byte> data = new List<byte>();
				if (CheckReturnPacket(result, data) && data != null && data.Count > 0)
				{
					// the first data is the # of device codes in the list
					int Num = data[0];
					if (Num > 0 && ((data.Count - 1) == (Num * 2)))
					{
						lstUC = new List<short>(Num);

						for (int i = 1; i < data.Count; i += 2)
						{
							short uc = (short)(((data[i] & 0xFF) << 8) | (data[i + 1] & 0xFF));
							lstUC.Add(uc);
							Logger.DebugWriteLine("Updated code: " + uc);
						}
					}
				}
			}
			else
				Debug.WriteLine("ListAllUpgradeCodes failed... ");
			return lstUC;
		}

		/// <summary>
		/// An undefined enum value adds no mode byte, so the reset command is sent with an empty
		/// parameter.
		/// </summary>
		public virtual bool MasterReset(MasterResetCommand resetCommand)
		{
			List<List<byte>> listOfParams = new List<List<byte>>();
			List<byte> list = new List<byte>();

			switch (resetCommand)
			{
				case MasterResetCommand.ClearAll:
					list.Add(MASTERRESET_CLEARRAM);
					break;
				case MasterResetCommand.ClearLearnedCodes:
					list.Add(MASTERRESET_CLEARLEARNCODES);
					break;
				case MasterResetCommand.ClearUpgradeAndLeanredCodes:
					list.Add(MASTERRESET_CLEARLEARNANDUPGRADECODES);
					break;
			}
			listOfParams.Add(list);
			list = CreateBlasterCommand(NEVO_CMD_MASTERRESET, listOfParams);

			return ExecuteAndVerifyResponseStatus(list);
		}

		/// <summary>
		/// Sends the learn id, the key flag and the pattern bytes. An id that is null or not
		/// exactly two bytes returns false without sending.
		/// </summary>
		public virtual bool SendIrPattern(byte[] learnCodeId, byte keyFlag, byte[] learnData)
		{
			bool b = false;

			if (learnCodeId != null && learnCodeId.Length == NEVO_CMD_LEARN_LENGTH)
			{
				List<List<byte>> listOfParams = new List<List<byte>>();
				List<byte> list = new List<byte>();

				list.AddRange(learnCodeId);
				list.Add(keyFlag);
				list.AddRange(learnData);
				listOfParams.Add(list);
				list = CreateBlasterCommand(NEVO_CMD_SENDIRPATTERN, listOfParams);

				try
				{
					bool blast;
					// With the 0x80 macro bit, the option becomes 9 | 2 = 11 and the call waits up
					// to 5500 ms and disconnects. Without it, the option becomes 9 | 16 = 25 and
					// the call neither waits nor disconnects.
					bool b1 = ((keyFlag & NEVO_KEYFLAG_MACRO_ON) == NEVO_KEYFLAG_MACRO_ON);

					int responseTimeout = 0;
					byte commandOption = 9;

					if (b1)
					{
						commandOption |= 2;
						responseTimeout = WAIT_FOR_BLASTER_TIMEOUT;
					}
					else
					{
						commandOption |= NEVOCOMMANDOPTION_NOREPLY;
					}

					List<byte> result = new List<byte>();
					blast = ExecuteCommandWithOptions(list, commandOption, 1, b1, responseTimeout, result);
					// Only a macro's reply is checked; a non-macro send succeeds once it is sent.
					if (blast && (!b1 || CheckReturnPacketStatus(result)))
						b = true;

					// The stop-IR flag records the sent state.
					SetRequiresStopIr(blast && !b1);

					if (RequiresStopIr)
						Thread.Sleep(100);	// give a light delay, since device is slower to reply.
				}
				catch (Exception e)
				{
					Debug.WriteLine(e.ToString());
				}
			}
			return b;
		}

		/// <summary>
		/// Sends the device type and number, the key code, the key flag and the IR code. A macro
		/// send, or any send when _supportSendIR is false, waits for a reply whose masked status
		/// must be SUCCEEDED. A non-macro send succeeds on the write alone, sets the stop-IR flag
		/// and sleeps SleepInterval.
		/// </summary>
		public virtual bool SendKey(byte[] deviceTypeNum, byte keyCode, byte keyFlag, byte[] irCode)
		{
			bool bSuccess = false;
			List<List<byte>> listOfParams = new List<List<byte>>();
			List<byte> list = new List<byte>();

			list.AddRange(deviceTypeNum);
			list.Add(keyCode);
			list.Add(keyFlag);
			list.AddRange(irCode);
			listOfParams.Add(list);
			list = CreateBlasterCommand(NEVO_CMD_SENDKEY, listOfParams);

			bool b = ((keyFlag & NEVO_KEYFLAG_MACRO_ON) == NEVO_KEYFLAG_MACRO_ON);

			if (!_supportSendIR && !b)
			{
				b = true;
				// The packet was already built, so this change to keyFlag does not alter the bytes
				// sent.
				keyFlag |= NEVO_KEYFLAG_MACRO_ON;
			}
			byte commandOptions = 9;

			List<byte> result = new List<byte>();
			if (b)
			{
				commandOptions |= 2;
				bSuccess = ExecuteCommandWithOptions(list, commandOptions, 1, true, WaitForBlasterTimeout, result);
				if (bSuccess)
					bSuccess = (GetResponseStatus(result) == BlasterReturnStatusCode.SUCCEEDED);
			}
			else
			{
				bSuccess = ExecuteCommandWithOptions(list, commandOptions, 1, false, 0, result);
			}

			SetRequiresStopIr(bSuccess && !b);
			if (bSuccess && !b)
			{
				Thread.Sleep(SleepInterval);
			}
			return bSuccess;
		}

		/// <summary>
		/// Passing the current link does nothing. Otherwise the old link is unhooked and
		/// disconnected, and a non-null new link is hooked, classified as local when its CommType
		/// is Serial, and queried for its version in a full round trip. Passing null just detaches.
		/// Exceptions are logged, which can leave the switch half done.
		/// </summary>
		public virtual void SetDataComm(IDataComm dataComm)
		{
			try
			{
				if (dataComm != _dataComm)
				{
					if (_dataComm != null)
					{
						_dataComm.DataAvailableEvent -= _dataAvailable;
						_dataComm.Disconnect();
						_dataComm = null;
					}

					_dataComm = dataComm;

					if (dataComm != null)
					{
						_dataComm.DataAvailableEvent += _dataAvailable;
						_isLocalIRBlaster = dataComm.CommType == DataCommType.Serial;
						GetVersion();
						Debug.WriteLine("Blaster version = " + _firmwareVersion);
						_currentBlasterLockStatus = BlasterLockStatus.Normal;
					}
				}
			}
			catch (Exception e)
			{
				Debug.WriteLine(e.ToString());
			}
		}

		/// <summary>
		/// Sends only when the stop-IR flag is set, retrying 3 times on a local blaster and
		/// _stopIRRetryCount times otherwise. Each try waits 500 ms for a reply and the link is
		/// closed afterwards. When no stop is needed, it returns the synthetic reply [1, 0], which
		/// CheckReturnPacketStatus accepts.
		/// </summary>
		public virtual List<byte> StopIR()
		{
			Logger.DebugWriteLine("stopIR... ");
			List<byte> result = null;
			try
			{
				if (RequiresStopIr)
				{
					int retryCount = _isLocalIRBlaster ? StopIRRetryForLocal : _stopIRRetryCount;
					result = new List<byte>();
					List<byte> command = new List<byte>();
					command.AddRange(NEVO_CMD_WAKEUP);
					// Option 20 has bit 4 set, so Blast skips its own wake-up, since the command
					// is itself the wake-up byte.
					if (ExecuteCommandWithOptions(command, BlasterWakeupDelay, retryCount, true, StopIrTimeout, result))
						SetRequiresStopIr(false);
				}
				else
				{
					result = new List<byte>();
					result.Add(1);
					result.Add(NEVO_BLASTER_STATUS_SUCCESS);
				}
			}
			catch (Exception e)
			{
				Debug.WriteLine(e.ToString());
			}
			return result;
		}

		/// <summary>
		/// Reads from the link after the wait ends, whether data arrived or the wait timed out;
		/// with no link it returns null.
		/// </summary>
		public virtual byte[] WaitForReply(int milliSeconds)
		{
			byte[] bytes = null;

			if (_dataComm != null)
			{
				Logger.DebugWriteLine("Wait for reply: " + milliSeconds);
				WaitForEvent(milliSeconds);
				bytes = _dataComm.ReadBytes();
			}
			return bytes;
		}

		/// <summary>
		/// Acts only on a local blaster: it writes the wake-up byte, clears the stop-IR flag and
		/// pauses 20 ms. Any other link returns false, a result Blast ignores.
		/// </summary>
		public virtual bool WakeUp()
		{
			bool b = false;
			if (_dataComm != null && _isLocalIRBlaster)
			{
				b = WriteData(NEVO_CMD_WAKEUP);
				SetRequiresStopIr(false);
				Thread.Sleep(WakeupDelay);
			}
			return b;
		}

		/// <summary>
		/// One-shot timer, armed only inside WaitForEvent and set to null by Dispose.
		/// </summary>
		private Timer _timerWaitForReply;
	}
}
