// Stand-in for the UHF reader/writers behind the controller's antenna ports, and for the tags
// answered through raw "::" frames. (To be written.)
using System;
using System.Collections.Generic;

namespace DeviceStandIn
{
    public class ReaderWriter
    {
        public int Port { get; }
        public ReaderWriter(int port) { Port = port; }

        /// <summary>CRW: prm = port(1) + timeout(hex4) + length(hex4) + inner "::" frame (with CR)
        /// or nothing (continuation poll). Returns the reply data after the result code:
        /// hex4 payload size + payload ("::" lines each ending CR).</summary>
        public string Crw(string prm) => throw new NotImplementedException();
    }

    public class TagResponder
    {
        /// <summary>frame: a raw "::" frame without CR. Returns the reply lines, each without CR.</summary>
        public List<string> Answer(string frame) => throw new NotImplementedException();
    }
}
