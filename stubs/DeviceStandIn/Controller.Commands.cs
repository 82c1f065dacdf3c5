// Stand-in for the RFID reader controller: the PC commands. (To be written.)
using System;
using System.Collections.Generic;

namespace DeviceStandIn
{
    public partial class Controller
    {
        /// <summary>Answers one PC command: (result code, data).</summary>
        private (string result, string data) Command(string cmd, byte[] frame)
        {
            switch (cmd)
            {
                case "CHK": return ("00", "");
                case "CRW": return ("00", ReaderWriters[Params(frame)[0] - '0'].Crw(Params(frame)));
                default: return ("01", "");
            }
        }
    }
}
