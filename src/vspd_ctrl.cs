/*
 * Wraps the native exports of vspdctl.dll behind the vspd class, whose methods turn strings and
 * plain settings objects into the ANSI strings and unmanaged buffers those exports take. Write
 * calls (pair creation and removal, strict baud rate, break, wiring, access list) return the
 * native bool as is, so callers learn of failure only from false. Reads go through QueryBus: the
 * no-argument overload asks the driver for a chain of port records, then calls the per-port
 * overload for each named port, which issues its own query and copies fields from the returned
 * record into a vspdInfo. Byte positions inside driver records come from Marshal.OffsetOf and
 * Marshal.SizeOf on private sequential-layout classes, so those classes must keep the driver's
 * field order and sizes. The class has no fields, so no state is kept between calls.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Threading;
using System.Text;
namespace vspd_ctrl
{
	/// <summary>
	/// Numbering matches the raw StopBits byte that QueryBus copies into LineControl.stopBits, e.g.
	/// 2 means two stop bits.
	/// </summary>
	public enum StopBits{
		ONESTOPBIT = 0,
		ONE5STOPBITS = 1,
		TWOSTOPBITS = 2
	}
	/// <summary>
	/// Numbering matches the raw Parity byte copied into LineControl.parity.
	/// </summary>
	public enum Parity{
		NOPARITY = 0,
		ODDPARITY = 1,
		EVENPARITY = 2,
		MARKPARITY = 3,
		SPACEPARITY = 4,
	}
	/// <summary>
	/// Holds the three line-control bytes widened to int; QueryBus fills it and nothing here writes
	/// it back to the driver.
	/// </summary>
	public class LineControl{
		public int stopBits;
		public int parity;
		public int wordLength;
	}
	/// <summary>
	/// Single-bit values from 16 to 128, so each fits in the one byte per output signal that
	/// SetWiring sends.
	/// </summary>
	public enum Wired{
		WIRED_TO_DCD = 128,
		WIRED_TO_RI = 64,
		WIRED_TO_DSR = 32,
		WIRED_TO_CTS = 16,
	}
	/// <summary>
	/// One int per output signal; SetWiring truncates each to a byte, so 300 would be sent as 44.
	/// </summary>
	public class Wiring{
		public int DTR;
		public int RTS;
		public int OUT1;
		public int OUT2;
	}

	/// <summary>
	/// Decoded by QueryBus from bits 0x01, 0x02 and 0x04 of the driver's state word.
	/// </summary>
	public class State{
		public bool Opened;
		public bool StrictBaudrate;
		public bool Break;
	}

	/// <summary>
	/// Bit flags for HandFlow.controlHandShake, which QueryBus fills from the raw driver word.
	/// </summary>
	public enum ControlHandShake : uint
	{
		SERIAL_DTR_CONTROL     = 0x00000001,
		SERIAL_DTR_HANDSHAKE   = 0x00000002,
		SERIAL_CTS_HANDSHAKE   = 0x00000008,
		SERIAL_DCD_HANDSHAKE   = 0x00000020,
		SERIAL_DSR_HANDSHAKE   = 0x00000010,
		SERIAL_DSR_SENSITIVITY = 0x00000040,
		SERIAL_ERROR_ABORT     = 0x80000000,
	}
	/// <summary>
	/// Bit flags for HandFlow.flowReplace.
	/// </summary>
	public enum FlowReplace{
		SERIAL_AUTO_TRANSMIT=0x01,
		SERIAL_AUTO_RECEIVE=0x02,
		SERIAL_ERROR_CHAR=0x04,
		SERIAL_NULL_STRIPPING=0x08,
		SERIAL_BREAK_CHAR=0x10,
		SERIAL_RTS_CONTROL=0x40,
		SERIAL_RTS_HANDSHAKE=0x80
	}

	public class HandFlow{
		public int controlHandShake;
		public int flowReplace;
		public uint XonLimit;
		public uint XoffLimit;
	}
	/// <summary>
	/// Mask is sent as UTF-16 and must, with its terminator, fit before the AccessState field of
	/// the native entry, or SetAccessList rejects the whole list.
	/// </summary>
	public class ProgramAccess
	{
		public int AccessState;
		public string Mask;
	}

	/// <summary>
	/// Result of QueryBus(string); name is the requested port name, and applicationName stays null
	/// when the driver reports no application.
	/// </summary>
	public class vspdInfo{
		public string name;
		public string applicationName;
		public UInt32 ConnectedInstance;
		public UInt32 Instance;
		public UInt32 TxCount;
		public UInt32 RxCount;
		public UInt32 baudrate;
		public LineControl lineControl;
		public Wiring wiring;
		public State state;
		public HandFlow handFlow;
		public List<ProgramAccess> accessList;
	}

	public class vspd
	{
		/// <summary>
		/// Every import sets SetLastError, so Marshal.GetLastWin32Error is meaningful right after a
		/// call that returned false.
		/// </summary>
		[DllImport("vspdctl.dll", SetLastError = true, EntryPoint = "CreatePair", CharSet = CharSet.Ansi)]
		private static extern bool _CreatePair([In, MarshalAs(UnmanagedType.AsAny)] Object port1,[In, MarshalAs(UnmanagedType.AsAny)] Object port2);
		[DllImport("vspdctl.dll", SetLastError = true, EntryPoint = "DeletePair", CharSet = CharSet.Ansi)]
		private static extern bool _DeletePair(StringBuilder port);
		[DllImport("vspdctl.dll", SetLastError = true, EntryPoint = "DeleteAll")]
		private static extern bool _DeleteAll();
		[DllImport("vspdctl.dll", SetLastError = true, EntryPoint = "SetStrictBaudrate", CharSet = CharSet.Ansi)]
		private static extern bool _SetStrictBaudrate(StringBuilder port,bool SetStrictBaudrate);
		[DllImport("vspdctl.dll", SetLastError = true, EntryPoint = "SetBreak", CharSet = CharSet.Ansi)]
		private static extern bool _SetBreak(StringBuilder port, bool setBreak);
		[DllImport("vspdctl.dll", SetLastError = true, EntryPoint = "SetAccessList", CharSet = CharSet.Ansi)]
		private static extern bool _SetAccessList(StringBuilder port, IntPtr inBuffer, int sizeInBuffer);
		[DllImport("vspdctl.dll", SetLastError = true, EntryPoint = "SetWiring", CharSet = CharSet.Ansi)]
		private static extern bool _SetWiring(StringBuilder port, IntPtr inBuffer, int sizeInBuffer);
		/// <summary>
		/// The first two ints of inBuffer (total size, then a request kind) pick what the driver
		/// returns; QueryBus sends kind 2 with a port name and kind 1 alone.
		/// </summary>
		[DllImport("vspdctl.dll", SetLastError = true, EntryPoint = "QueryBus", CharSet = CharSet.Ansi)]
		private static extern bool _QueryBus(IntPtr inBuffer, UInt32 sizeInBuffer,IntPtr OutBuffer, UInt32 sizeOutBuffer);

		/// <summary>
		/// These private classes mirror driver records; in this class they are only used through
		/// OffsetOf and SizeOf to compute byte positions, never marshaled whole.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		private class _PROGRAM_ACCESS{
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst=256*2)]
			public string Mask;
			public int AccessState;
		};
		/// <summary>
		/// QueryBus reads this as a 4-byte Count followed directly by Count packed _PROGRAM_ACCESS
		/// entries.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		private class _ACCESS_LIST{
			public UInt32 Count;
			[MarshalAs(UnmanagedType.AsAny)]
			public _PROGRAM_ACCESS[] list;
		}
		[StructLayout(LayoutKind.Sequential)]
		private class _SERIAL_HANDFLOW{
			public UInt32 ControlHandShake;
			public UInt32 FlowReplace;
			public int XonLimit;
			public int XoffLimit;
		};
		[StructLayout(LayoutKind.Sequential)]
		private class _SERIAL_LINE_CONTROL {
			public byte StopBits;
			public byte Parity;
			public byte WordLength;
		};
		[StructLayout(LayoutKind.Sequential)]
		private class _SERIAL_BAUD_RATE {
    		public UInt32  BaudRate;
		};
		[StructLayout(LayoutKind.Sequential)]
		private class _VSERIAL_WIRING {
			public byte DTR;
			public byte RTS;
			public byte OUT1;
			public byte OUT2;
		};

		[StructLayout(LayoutKind.Sequential)]
		private class _VSERIAL_STATE {
			public UInt32 state;
		};

		/// <summary>
		/// One record per port; name and application strings sit in the same buffer at offsets
		/// measured from the record's start.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		private class _PORT_INFORMATION_EX {
			public UInt32 NextOffset;      // Relative offset of next VSPORT_INFORMATION_EX structure in buffer
			public UInt32 NameOffset;      // Offset from address of VSPORT_INFORMATION_EX structure to Name
			public UInt32 Instance;
			public UInt32 ConnectedInstance;
			public UInt32 Application;     // Offset from address of VSPORT_INFORMATION_EX structure to Application Name
			public UInt64   OwnerPid;
			public UInt32 TxCount;
			public UInt32 RxCount;
			public _SERIAL_BAUD_RATE Baudrate;
			public _SERIAL_LINE_CONTROL LineControl;
			public _VSERIAL_WIRING   Wiring;
			public _SERIAL_HANDFLOW HandFlow;
    		public _VSERIAL_STATE State;
			public _ACCESS_LIST   AccessList;
		};

		/// <summary>
		/// Blocks the caller for 500 ms after the native call, whether or not it succeeded.
		/// </summary>
		public bool CreatePair(string Port1, string Port2 ){
			StringBuilder p1 = new StringBuilder(Port1);
			StringBuilder p2 = new StringBuilder(Port2);
			bool ret = _CreatePair(p1,p2);
			Thread.Sleep(500);
			return ret;
		}
		
		/// <summary>
		/// Also waits 500 ms after the native call; DeleteAll does not wait.
		/// </summary>
		public bool DeletePair(string Port){
			StringBuilder p = new StringBuilder(Port);							
			bool ret=_DeletePair(p);
			Thread.Sleep(500);
			return ret;
		}
		public bool DeleteAll(){
			return _DeleteAll();
		}
		public bool SetStrictBaudrate(string Port, bool SetStrictBaudrate){
			StringBuilder p = new StringBuilder(Port);
			return _SetStrictBaudrate(p,SetStrictBaudrate);
		}
		public bool SetBreak(string Port, bool bBreak){
			StringBuilder p = new StringBuilder(Port);
			return _SetBreak(p, bBreak);
		}
		/// <summary>
		/// Builds a 264-byte request of size, kind 2 and a NUL-terminated UTF-16 port name, then
		/// decodes the one record at the start of the reply.
		/// </summary>
		public vspdInfo QueryBus(string port){
			vspdInfo retInfo = new vspdInfo();
			IntPtr outBuffer;
			UInt32 outBufferSize = 1024;
			
			IntPtr inBuffer = Marshal.AllocHGlobal(264);
			Marshal.WriteInt32(inBuffer, 0, 264);
			Marshal.WriteInt32(inBuffer, sizeof(int),2);
			byte[] namebuf = Encoding.Unicode.GetBytes(port);
			// Name bytes may take at most 264 - 8 - 2 = 254 bytes (127 UTF-16 chars); "COM5" takes
			// 8 bytes at offsets 8..15, terminator at 16..17.
			if (namebuf.Length > 264 - 8 - sizeof(short)){
				Marshal.FreeHGlobal(inBuffer);
				return null;
			}
			Marshal.Copy(namebuf,0,inBuffer + 8,namebuf.Length);
			Marshal.WriteInt16(inBuffer,8+namebuf.Length,0);
			outBuffer = Marshal.AllocHGlobal((int)outBufferSize);
			
			int err;

			// On error 0x7a the reply buffer doubles (1024, 2048, 4096, ...) and the query is
			// repeated; any other error frees both buffers and returns null.
			while (!_QueryBus(inBuffer ,264,outBuffer ,outBufferSize))
            {
				err =Marshal.GetLastWin32Error();
				if (err==0x7a){
					outBufferSize*=2;
					Marshal.FreeHGlobal(outBuffer);
					outBuffer = Marshal.AllocHGlobal((int)outBufferSize);
				}else{
					Marshal.FreeHGlobal(outBuffer);
					Marshal.FreeHGlobal(inBuffer);
					return null;
				}
            }
			Marshal.FreeHGlobal(inBuffer);
			int off=0;
			IntPtr ptr = outBuffer;
			
			// The driver's name offset is read but the returned name is the caller's string.
			off=Marshal.ReadInt32(ptr, Marshal.OffsetOf(typeof(_PORT_INFORMATION_EX), "NameOffset").ToInt32());
			retInfo.name = port;
			off = Marshal.ReadInt32(ptr, Marshal.OffsetOf(typeof(_PORT_INFORMATION_EX), "Application").ToInt32());
			// An application offset of 0 means no application string, so applicationName stays
			// null.
			if (off!=0){
				retInfo.applicationName = Marshal.PtrToStringAuto(ptr +off );
			}
			retInfo.RxCount = (UInt32) Marshal.ReadInt32(ptr, Marshal.OffsetOf(typeof(_PORT_INFORMATION_EX), "RxCount").ToInt32());
			retInfo.TxCount = (UInt32) Marshal.ReadInt32(ptr, Marshal.OffsetOf(typeof(_PORT_INFORMATION_EX), "TxCount").ToInt32());
			retInfo.Instance = (UInt32) Marshal.ReadInt32(ptr, Marshal.OffsetOf(typeof(_PORT_INFORMATION_EX), "Instance").ToInt32());
			retInfo.ConnectedInstance = (UInt32) Marshal.ReadInt32(ptr, Marshal.OffsetOf(typeof(_PORT_INFORMATION_EX), "ConnectedInstance").ToInt32());
			// BaudRate is the only field of _SERIAL_BAUD_RATE, so the field's offset is the
			// value's offset.
			retInfo.baudrate = (UInt32)Marshal.ReadInt32(ptr, Marshal.OffsetOf(typeof(_PORT_INFORMATION_EX), "Baudrate").ToInt32());
			retInfo.lineControl = new LineControl();
			retInfo.lineControl.stopBits = Marshal.ReadByte(ptr, Marshal.OffsetOf(typeof(_PORT_INFORMATION_EX), "LineControl").ToInt32() + Marshal.OffsetOf(typeof(_SERIAL_LINE_CONTROL), "StopBits").ToInt32());
			retInfo.lineControl.parity = Marshal.ReadByte(ptr, Marshal.OffsetOf(typeof(_PORT_INFORMATION_EX), "LineControl").ToInt32() + Marshal.OffsetOf(typeof(_SERIAL_LINE_CONTROL), "Parity").ToInt32());
			retInfo.lineControl.wordLength = Marshal.ReadByte(ptr, Marshal.OffsetOf(typeof(_PORT_INFORMATION_EX), "LineControl").ToInt32() + Marshal.OffsetOf(typeof(_SERIAL_LINE_CONTROL), "WordLength").ToInt32());
			retInfo.wiring = new Wiring();
			retInfo.wiring.DTR = Marshal.ReadByte(ptr, Marshal.OffsetOf(typeof(_PORT_INFORMATION_EX), "Wiring").ToInt32() + Marshal.OffsetOf(typeof(_VSERIAL_WIRING), "DTR").ToInt32());
			retInfo.wiring.RTS = Marshal.ReadByte(ptr, Marshal.OffsetOf(typeof(_PORT_INFORMATION_EX), "Wiring").ToInt32() + Marshal.OffsetOf(typeof(_VSERIAL_WIRING), "RTS").ToInt32());
			retInfo.wiring.OUT1 = Marshal.ReadByte(ptr, Marshal.OffsetOf(typeof(_PORT_INFORMATION_EX), "Wiring").ToInt32() + Marshal.OffsetOf(typeof(_VSERIAL_WIRING), "OUT1").ToInt32());
			retInfo.wiring.OUT2 = Marshal.ReadByte(ptr, Marshal.OffsetOf(typeof(_PORT_INFORMATION_EX), "Wiring").ToInt32() + Marshal.OffsetOf(typeof(_VSERIAL_WIRING), "OUT2").ToInt32());
			retInfo.handFlow = new HandFlow();
			retInfo.handFlow.controlHandShake =Marshal.ReadInt32(ptr, Marshal.OffsetOf(typeof(_PORT_INFORMATION_EX), "HandFlow").ToInt32() + Marshal.OffsetOf(typeof(_SERIAL_HANDFLOW), "ControlHandShake").ToInt32());
			retInfo.handFlow.flowReplace = Marshal.ReadInt32(ptr, Marshal.OffsetOf(typeof(_PORT_INFORMATION_EX), "HandFlow").ToInt32() + Marshal.OffsetOf(typeof(_SERIAL_HANDFLOW), "FlowReplace").ToInt32());
			// Limits are read as signed ints and reinterpreted as uint, so their bits are kept
			// unchanged.
			retInfo.handFlow.XoffLimit =(uint) Marshal.ReadInt32(ptr, Marshal.OffsetOf(typeof(_PORT_INFORMATION_EX), "HandFlow").ToInt32() + Marshal.OffsetOf(typeof(_SERIAL_HANDFLOW), "XoffLimit").ToInt32());
			retInfo.handFlow.XonLimit = (uint)Marshal.ReadInt32(ptr, Marshal.OffsetOf(typeof(_PORT_INFORMATION_EX), "HandFlow").ToInt32() + Marshal.OffsetOf(typeof(_SERIAL_HANDFLOW), "XonLimit").ToInt32());
			
			retInfo.state = new State();
			UInt32 st = (UInt32) Marshal.ReadInt32(ptr, Marshal.OffsetOf(typeof(_PORT_INFORMATION_EX), "State").ToInt32() );
			// Example: st = 5 gives Opened and Break true, StrictBaudrate false.
			retInfo.state.Opened = ((st & 0x01) == 0x01);
			retInfo.state.StrictBaudrate = ((st & 0x02) == 0x02);
			retInfo.state.Break = ((st & 0x04) == 0x04);
			retInfo.accessList = new List<ProgramAccess>();
			// The access-list count sits at the AccessList offset; entry i starts 4 bytes later
			// plus i times SizeOf(_PROGRAM_ACCESS).
			int cnt = Marshal.ReadInt32(ptr, Marshal.OffsetOf(typeof(_PORT_INFORMATION_EX), "AccessList").ToInt32());
			for(int i=0;i<cnt;i++){
				var pa = new ProgramAccess();
				pa.AccessState = Marshal.ReadInt32(ptr, Marshal.OffsetOf(typeof(_PORT_INFORMATION_EX), "AccessList").ToInt32()+sizeof(int)+ Marshal.OffsetOf(typeof(_PROGRAM_ACCESS), "AccessState").ToInt32() + (Marshal.SizeOf(typeof(_PROGRAM_ACCESS)) * i));
				// The mask is read as a NUL-terminated string from the start of the entry.
				pa.Mask =  Marshal.PtrToStringAuto(ptr+Marshal.OffsetOf(typeof(_PORT_INFORMATION_EX), "AccessList").ToInt32() + sizeof(int) + Marshal.OffsetOf(typeof(_PROGRAM_ACCESS), "Mask").ToInt32() + (Marshal.SizeOf(typeof(_PROGRAM_ACCESS)) * i));
				retInfo.accessList.Add(pa);
			}
			Marshal.FreeHGlobal(outBuffer);
			return retInfo;
		}
		//gets full info
		public List<vspdInfo> QueryBus(){
			var list = new List<vspdInfo>();
			try{
			IntPtr outBuffer;
			UInt32 outBufferSize = 1024;

			IntPtr inBuffer = Marshal.AllocHGlobal(sizeof(int) * 2);
			Marshal.WriteInt32(inBuffer, 0, sizeof(int) * 2);
			Marshal.WriteInt32(inBuffer, sizeof(int), 1);
			outBuffer = Marshal.AllocHGlobal((int)outBufferSize);

			int err;

			// Same 0x7a doubling retry as the per-port overload; other errors return null rather
			// than an empty list.
			while (!_QueryBus(inBuffer, sizeof(int) * 2, outBuffer, outBufferSize))
			{
				err = Marshal.GetLastWin32Error();
				if (err == 0x7a)
				{
					outBufferSize *= 2;
					Marshal.FreeHGlobal(outBuffer);
					outBuffer = Marshal.AllocHGlobal((int)outBufferSize);
				}
				else
				{
					Marshal.FreeHGlobal(outBuffer);
					Marshal.FreeHGlobal(inBuffer);
					return null;
				}
			}
			Marshal.FreeHGlobal(inBuffer);
			IntPtr ptr;
			int offsetNext = 0;
			int offsetName = 0;

			ptr = outBuffer;
			// Each NextOffset is relative to the current record, so ptr advances by it; the walk
			// stops after the record whose NextOffset is not positive.
			do
			{
				offsetNext = Marshal.ReadInt32(ptr, 0);
				offsetName = Marshal.ReadInt32(ptr, sizeof(int));
				// Records with a zero name offset are skipped; so are ports whose own query
				// returns null.
				if (offsetName > 0)
				{
					string pname = Marshal.PtrToStringAuto(ptr + offsetName);
					// A second driver round trip per port, so a port removed between the two
					// queries is dropped.
					vspdInfo pInfo = this.QueryBus(pname);
					if (pInfo != null)
						list.Add(pInfo);
				}
				ptr = ptr + offsetNext;
			} while (offsetNext > 0);

			Marshal.FreeHGlobal(outBuffer);

			return list;
			}catch{
				return null;
			}

		}
		/// <summary>
		/// Rejects a null or empty port and null wiring before touching the driver; otherwise sends
		/// one byte per signal in _VSERIAL_WIRING order.
		/// </summary>
		public bool SetWiring(string Port,Wiring wr){
			if (Port == null || Port == "" || wr == null)
				return false;
			int length = Marshal.SizeOf(typeof(_VSERIAL_WIRING));
			IntPtr inBuffer;
			inBuffer = Marshal.AllocHGlobal(length);
			Marshal.WriteByte(inBuffer, Marshal.OffsetOf(typeof(_VSERIAL_WIRING), "DTR").ToInt32(), (byte)wr.DTR);
			Marshal.WriteByte(inBuffer, Marshal.OffsetOf(typeof(_VSERIAL_WIRING), "RTS").ToInt32(), (byte)wr.RTS);
			Marshal.WriteByte(inBuffer, Marshal.OffsetOf(typeof(_VSERIAL_WIRING), "OUT1").ToInt32(), (byte)wr.OUT1);
			Marshal.WriteByte(inBuffer, Marshal.OffsetOf(typeof(_VSERIAL_WIRING), "OUT2").ToInt32(), (byte)wr.OUT2);

			StringBuilder p1 = new StringBuilder(Port);
			bool ret = _SetWiring(p1,inBuffer,length);
			Marshal.FreeHGlobal(inBuffer);
			return ret;
		}
		/// <summary>
		/// Returns false without calling the driver for a null or empty port or a null or empty
		/// list.
		/// </summary>
		public bool SetAccessList(string Port, List<ProgramAccess> accessList){
			if (Port == null || Port == "" || accessList == null || accessList.Count==0)
				return false;
			// The buffer is the entries packed back to back with no count prefix; the driver gets
			// the count only through length.
			int length = Marshal.SizeOf(typeof(_PROGRAM_ACCESS))*accessList.Count;
			IntPtr inBuffer;
			byte[] data;
			inBuffer = Marshal.AllocHGlobal(length);
			for (int i = 0; i < accessList.Count;i++ ){
				Marshal.WriteInt32(inBuffer, Marshal.OffsetOf(typeof(_PROGRAM_ACCESS), "AccessState").ToInt32() + (Marshal.SizeOf(typeof(_PROGRAM_ACCESS)) * i), accessList[i].AccessState);
				// A null Mask fails the whole call.
				if (accessList[i].Mask == null){
					Marshal.FreeHGlobal(inBuffer);
					return false;
				}
				data = Encoding.Unicode.GetBytes(accessList[i].Mask);
				// The UTF-16 mask plus its 2-byte terminator must end at or before AccessState;
				// one overlong mask fails the whole call.
				if (data.Length + sizeof(short) > Marshal.OffsetOf(typeof(_PROGRAM_ACCESS), "AccessState").ToInt32()){
					Marshal.FreeHGlobal(inBuffer);
					return false;
				}
				// Mask bytes go at the entry start, then a 2-byte NUL right after them.
				Marshal.Copy(data,0,inBuffer+(Marshal.SizeOf(typeof(_PROGRAM_ACCESS)) * i), data.Length);
				Marshal.WriteInt16(inBuffer, (Marshal.SizeOf(typeof(_PROGRAM_ACCESS)) * i)+data.Length,0);
			}
			StringBuilder p1 = new StringBuilder(Port);
			bool ret = _SetAccessList(p1, inBuffer, length);
			Marshal.FreeHGlobal(inBuffer);
			return ret;
		}


	}
}
