/*
 * Creates a pair of the two ports named in the arguments, sets strict baud rate and an access
 * list on the first and break and a wiring on the second, prints every port, then deletes the
 * pair. Each call's result is printed.
 */
using System;
using System.Collections.Generic;
using vspd_ctrl;
namespace example
{
	class Program
	{
		static void Main(string[] args){
			if (args.Length != 2){
				Console.WriteLine("usage: example PORT1 PORT2");
				return;
			}
			vspd v = new vspd();
			Console.WriteLine("CreatePair {0} {1}: {2}", args[0], args[1], v.CreatePair(args[0], args[1]));
			Console.WriteLine("SetStrictBaudrate {0}: {1}", args[0], v.SetStrictBaudrate(args[0], true));
			var access = new List<ProgramAccess> { new ProgramAccess { Mask = "*.exe", AccessState = 1 } };
			Console.WriteLine("SetAccessList {0}: {1}", args[0], v.SetAccessList(args[0], access));
			Console.WriteLine("SetBreak {0}: {1}", args[1], v.SetBreak(args[1], true));
			var wr = new Wiring { DTR = (int)(Wired.WIRED_TO_DSR | Wired.WIRED_TO_DCD) };
			Console.WriteLine("SetWiring {0}: {1}", args[1], v.SetWiring(args[1], wr));
			foreach (vspdInfo info in v.QueryBus()){
				Console.WriteLine("{0}: Instance {1}, ConnectedInstance {2}, baudrate {3}", info.name, info.Instance, info.ConnectedInstance, info.baudrate);
				Console.WriteLine("\tstate: Opened {0}, StrictBaudrate {1}, Break {2}", info.state.Opened, info.state.StrictBaudrate, info.state.Break);
				Console.WriteLine("\twiring: DTR {0}, RTS {1}, OUT1 {2}, OUT2 {3}", info.wiring.DTR, info.wiring.RTS, info.wiring.OUT1, info.wiring.OUT2);
				foreach (ProgramAccess pa in info.accessList)
					Console.WriteLine("\taccess: {0} {1}", pa.Mask, pa.AccessState);
			}
			Console.WriteLine("DeletePair {0}: {1}", args[0], v.DeletePair(args[0]));
		}
	}
}
