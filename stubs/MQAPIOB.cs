// Stand-in for the data centre's MQAPI client: there is no queue server here,
// so each message it is handed is written to standard output.
using Gov.Datacenter.Log;

namespace MQAPI
{
    public class MQAPIOB
    {
        public static string version = "MQAPI-stub-1.0";

        public static MQAPIOB Create(string path)
        {
            return new MQAPIOB();
        }

        public static void Version(string node, string text)
        {
            ConsoleLog.Write("Version " + node + ": " + text);
        }

        public void MQAPIDateNumber(string number)
        {
            ConsoleLog.Write("MQAPIDateNumber: " + number);
        }
    }
}
