/*
 * Drives every job of vspd through the stand-in in stubs/. All tests sit in this one class, so
 * xunit runs them one after another against the stand-in's single port table.
 */
using System.Collections.Generic;
using System.Linq;
using Xunit;
namespace vspd_ctrl.Tests
{
	/// <summary>
	/// Calls each vspd operation and reads the result back through QueryBus, checking port names,
	/// pair links and per-port settings. Every test builds the ports it needs on an empty table.
	/// The failure tests expect a false or null return, not an exception, for unknown ports, taken
	/// names, empty or null inputs and overlong strings.
	/// </summary>
	public class vspdTests
	{
		private readonly vspd v = new vspd();

		/// <summary>
		/// xunit builds a new instance for every test, so this clear runs before each one.
		/// Asserting it stops a failed clear from leaving earlier ports in the table.
		/// </summary>
		public vspdTests(){
			Assert.True(v.DeleteAll());
		}

		[Fact]
		public void CreatePairConnectsBothPorts(){
			Assert.True(v.CreatePair("COM5", "COM6"));
			List<vspdInfo> ports = v.QueryBus();
			Assert.Equal(new[] { "COM5", "COM6" }, ports.Select(p => p.name));
			// The pair is linked crosswise: each port's ConnectedInstance equals the other port's
			// Instance.
			Assert.Equal(ports[1].Instance, ports[0].ConnectedInstance);
			Assert.Equal(ports[0].Instance, ports[1].ConnectedInstance);
		}

		[Fact]
		public void DeletePairRemovesBothPortsOfItsPairOnly(){
			Assert.True(v.CreatePair("COM5", "COM6"));
			Assert.True(v.CreatePair("COM7", "COM8"));
			// Deleting by the second name of a pair also removes COM5, while the COM7/COM8 pair
			// stays.
			Assert.True(v.DeletePair("COM6"));
			Assert.Equal(new[] { "COM7", "COM8" }, v.QueryBus().Select(p => p.name));
		}

		[Fact]
		public void DeleteAllLeavesNoPorts(){
			Assert.True(v.CreatePair("COM5", "COM6"));
			Assert.True(v.DeleteAll());
			Assert.Empty(v.QueryBus());
		}

		[Fact]
		public void StrictBaudrateAndBreakReadBack(){
			Assert.True(v.CreatePair("COM5", "COM6"));
			Assert.True(v.SetStrictBaudrate("COM5", true));
			Assert.True(v.SetBreak("COM5", true));
			State st = v.QueryBus("COM5").state;
			Assert.True(st.StrictBaudrate);
			Assert.True(st.Break);
			// Setting the flags does not open the port, so Opened stays false.
			Assert.False(st.Opened);
			Assert.True(v.SetStrictBaudrate("COM5", false));
			Assert.True(v.SetBreak("COM5", false));
			st = v.QueryBus("COM5").state;
			Assert.False(st.StrictBaudrate);
			Assert.False(st.Break);
		}

		[Fact]
		public void WiringReadsBack(){
			Assert.True(v.CreatePair("COM5", "COM6"));
			var wr = new Wiring { DTR = (int)(Wired.WIRED_TO_DSR | Wired.WIRED_TO_DCD), RTS = (int)Wired.WIRED_TO_CTS };
			Assert.True(v.SetWiring("COM6", wr));
			Wiring read = v.QueryBus("COM6").wiring;
			Assert.Equal(wr.DTR, read.DTR);
			Assert.Equal(wr.RTS, read.RTS);
			// Lines left out of the Wiring read back as zero, and the partner port COM5 keeps zero
			// wiring.
			Assert.Equal(0, read.OUT1);
			Assert.Equal(0, v.QueryBus("COM5").wiring.DTR);
		}

		[Fact]
		public void AccessListReadsBackInOrder(){
			Assert.True(v.CreatePair("COM5", "COM6"));
			// The non-ASCII mask must come back unchanged, and the masks must read back in the
			// same order.
			var list = new List<ProgramAccess> {
				new ProgramAccess { Mask = "Über*.exe", AccessState = 1 },
				new ProgramAccess { Mask = "term.exe", AccessState = 2 },
			};
			Assert.True(v.SetAccessList("COM5", list));
			List<ProgramAccess> read = v.QueryBus("COM5").accessList;
			Assert.Equal(list.Select(a => a.Mask), read.Select(a => a.Mask));
			Assert.Equal(list.Select(a => a.AccessState), read.Select(a => a.AccessState));
			// Setting an access list must not add or reorder ports.
			Assert.Equal(new[] { "COM5", "COM6" }, v.QueryBus().Select(p => p.name));
		}

		[Fact]
		public void CreatePairRefusesATakenName(){
			Assert.True(v.CreatePair("COM5", "COM6"));
			Assert.False(v.CreatePair("COM6", "COM7"));
			// A name already in a pair is refused, and so is the same name given twice. Refused
			// calls add no port.
			Assert.False(v.CreatePair("COM9", "COM9"));
			Assert.Equal(2, v.QueryBus().Count);
		}

		[Fact]
		public void UnknownPortFails(){
			var list = new List<ProgramAccess> { new ProgramAccess { Mask = "*", AccessState = 1 } };
			Assert.False(v.DeletePair("COM5"));
			Assert.False(v.SetStrictBaudrate("COM5", true));
			Assert.False(v.SetBreak("COM5", true));
			Assert.False(v.SetWiring("COM5", new Wiring()));
			Assert.False(v.SetAccessList("COM5", list));
			Assert.Null(v.QueryBus("COM5"));
		}

		[Fact]
		public void SetWiringRefusesEmptyPortOrNullWiring(){
			Assert.True(v.CreatePair("COM5", "COM6"));
			Assert.False(v.SetWiring("", new Wiring()));
			Assert.False(v.SetWiring("COM5", null));
		}

		[Fact]
		public void SetAccessListRefusesEmptyListOrOverlongMask(){
			Assert.True(v.CreatePair("COM5", "COM6"));
			Assert.False(v.SetAccessList("COM5", new List<ProgramAccess>()));
			var overlong = new List<ProgramAccess> { new ProgramAccess { Mask = new string('a', 256), AccessState = 1 } };
			Assert.False(v.SetAccessList("COM5", overlong));
			// The refused list leaves the earlier empty list in place. A 255-character mask is
			// accepted, so 256 is the first length refused.
			Assert.Empty(v.QueryBus("COM5").accessList);
			overlong[0].Mask = new string('a', 255);
			Assert.True(v.SetAccessList("COM5", overlong));
		}

		[Fact]
		public void QueryBusRefusesAnOverlongName(){
			// CreatePair accepts a 128-character name that QueryBus then cannot find, so 127 is
			// the longest name QueryBus looks up.
			Assert.True(v.CreatePair(new string('a', 127), new string('a', 128)));
			Assert.NotNull(v.QueryBus(new string('a', 127)));
			Assert.Null(v.QueryBus(new string('a', 128)));
		}
	}
}
