// Stand-in for the chamber maker's AtmoRemote library: the chamber's values as last read or written.
using System.Collections.Generic;
using CelsiusNet;

namespace AtmoRemote
{
    public class DataElements
    {
        private readonly Device device;

        internal Dictionary<string, string> Values { get; set; }

        internal DataElements(Device device)
        {
            this.device = device;
        }

        public MemUnit RemoteState
        {
            get { return GetDataElementFromPropertyName("Remote") == "OFF" ? MemUnit.OFFLINE : MemUnit.ONLINE; }
        }

        public List<string> GetListOfActivePropertyNames()
        {
            return new List<string>(Values.Keys);
        }

        public string GetDataElementFromPropertyName(string name)
        {
            string value;
            return Values.TryGetValue(name, out value) ? value : null;
        }

        public void SetDataElementFromPropertyName(string name, string value)
        {
            string answer = device.Command(name, value);
            Values[name] = answer.Substring(answer.IndexOf('=') + 1);
        }
    }
}
