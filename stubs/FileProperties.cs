// Stand-in for the data centre's Gov.Datacenter.Util.FileProperties: reads a key=value properties file.
using System.Collections;
using System.IO;

namespace Gov.Datacenter.Util
{
    public class FileProperties : Hashtable
    {
        public FileProperties(string file)
        {
            foreach (string line in File.ReadAllLines(file))
            {
                int intsub = line.IndexOf('=');
                if (intsub < 0 || line.TrimStart().StartsWith("#"))
                    continue;
                this[line.Substring(0, intsub).Trim()] = line.Substring(intsub + 1).Trim();
            }
        }
    }
}
