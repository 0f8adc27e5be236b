/*
 * Runs a console process that, after Init, starts two timers. One timer periodically reports a
 * "version|node" string through MQAPIOB.Version. The other rereads the last line of today's log
 * file under MQAPILog/VOA and passes it to SendAPI.MQAPIDateNumber. Init sets the shared static
 * fields (base path, latest line, node name, intervals) before the timers are built, so configured
 * intervals take effect. Main blocks on Console.ReadLine, and the timers keep firing until a line
 * is entered.
 */
using System;
using MQAPI;
using System.Timers;
using System.IO;

using Gov.Datacenter.Log;
using Gov.Datacenter.Util;

namespace VellaDor
{
    class Program
    {
        private static MQAPIOB SendAPI = null;
        private static System.Timers.Timer aTimerhb = null;
        private static System.Timers.Timer aTimermn = null;

        static string strPath = "";
        static string strMaxNumber = "";
        static string strFilePath = "";
        /// <summary>
        /// Defaults in milliseconds, used when the properties file lacks the keys or cannot be
        /// read.
        /// </summary>
        static double doval_HeartBeat = 3000;
        static double doval_MaxNumberTime = 5000;
        static string strSystemName = "";

        static void Main(string[] args)
        {
            Init();
            //设置定时间隔(毫秒为单位) 
            aTimerhb = new System.Timers.Timer(doval_HeartBeat);
            aTimerhb.Enabled = true;
            aTimerhb.Elapsed += new System.Timers.ElapsedEventHandler(OnTimedHeartBeat);
            aTimermn = new System.Timers.Timer(doval_MaxNumberTime);
            aTimermn.Enabled = true;
            aTimermn.Elapsed += new System.Timers.ElapsedEventHandler(OnTimedMaxNumber); 
            Console.ReadLine();
        }

        /// <summary>
        /// Reads every line and keeps the last one. FileShare.ReadWrite allows reading while
        /// another process still has the file open for writing. Returns an empty string for an
        /// empty file or on any read error; callers replace that with a default.
        /// </summary>
        static string getFileLastLine(string fileName) 
        {
            string strresult = "";
            FileStream fs = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite );
            try 
            {
                using (StreamReader sr = new StreamReader(fs))
                {
                    string strLine = string.Empty;

                    while (!sr.EndOfStream)
                    {
                        strLine = sr.ReadLine();
                    }

                    strresult = strLine;
                }
            }
            catch (Exception exp)
            {
                Console.WriteLine("Error:" + exp.ToString());
            }
            finally
            {
                fs.Close();
            }
            return strresult;
        }

        static void Init()
        {
            try
            {
                int intsub = 0;
                strPath = AppDomain.CurrentDomain.BaseDirectory;
                if (strPath.Length > 0)
                    intsub = strPath.LastIndexOf(Path.DirectorySeparatorChar);
                // BaseDirectory normally ends with a separator, so the first cut drops it and the
                // next two each remove one directory level. Example: "C:\a\b\bin\Debug\" becomes
                // "C:\a\b\bin\Debug", then "C:\a\b\bin", then "C:\a\b". If no separator is found,
                // Substring throws and the outer catch logs it.
                strPath = strPath.Substring(0, intsub);
                if (strPath.Length > 0)
                    intsub = strPath.LastIndexOf(Path.DirectorySeparatorChar);
                strPath = strPath.Substring(0, intsub);
                if (strPath.Length > 0)
                    intsub = strPath.LastIndexOf(Path.DirectorySeparatorChar);
                strPath = strPath.Substring(0, intsub);

                // Uses today's date in the current culture's long date format, so the file name
                // depends on system locale.
                strFilePath = Path.Combine(strPath, "MQAPILog", "VOA", DateTime.Now.Date.ToLongDateString() + ".txt");
                if (File.Exists(strFilePath))
                {
                    strMaxNumber = getFileLastLine(strFilePath);
                }
                else 
                {
                    // The fallback line starts with 0 here, while the timer's fallback starts with
                    // 1.
                    strMaxNumber = "0|" + DateTime.Now.Date.ToLongDateString() + "|First";
                }
                if (strMaxNumber.Length == 0)
                {
                    strMaxNumber = "0|" + DateTime.Now.Date.ToLongDateString() + "|First";

                }
                SendAPI = MQAPIOB.Create(strPath);
                // An inner try keeps SendAPI created even if the config is missing or malformed. A
                // bad heartbeat value stops the later keys from being read.
                try
                {
                    String config = Path.Combine(strPath, "conf", "dc-client.properties");
                    FileProperties properties = new FileProperties(config);
                    if (properties.ContainsKey("Service.HeartBeat"))
                    {
                        doval_HeartBeat = Double.Parse(((String)properties["Service.HeartBeat"]));
                    }
                    if (properties.ContainsKey("Service.MaxNumberTime"))
                    {
                        doval_MaxNumberTime = Double.Parse((String)properties["Service.MaxNumberTime"]);
                    }
                    if (properties.ContainsKey("Service.NodeName"))
                    {
                        strSystemName = (String)properties["Service.NodeName"];
                    }

                 }
                catch (Exception exp)
                {
                    Console.WriteLine("Error:" + exp.ToString());
                }
            }
            catch (Exception exp)
            {
                Console.WriteLine("Error:" + exp.ToString());
            }
            // Printed even after errors, showing whatever values were set.
            Console.WriteLine("Path=" + strPath + ",MaxNumber=" + strMaxNumber + ",SystemNode=" + strSystemName);
        }

        private static void OnTimedHeartBeat(object source, ElapsedEventArgs e)
        {
            string str = MQAPIOB.version + "|"    + strSystemName;
            MQAPIOB.Version("ZHENGWUBAN", str);
        }


        private static void OnTimedMaxNumber(object source, ElapsedEventArgs e)
        {
            // Rebuilt on every tick, so the date in the file name switches to the new day's file
            // after midnight.
            strFilePath = Path.Combine(strPath, "MQAPILog", "VOA", DateTime.Now.Date.ToLongDateString() + ".txt");
            if (File.Exists(strFilePath))
            {
                strMaxNumber = getFileLastLine(strFilePath);
            }
            else
            {
                strMaxNumber = "1|" + DateTime.Now.Date.ToLongDateString() + "|First";
            }
            if (strMaxNumber.Length == 0)
            {
                strMaxNumber = "1|" + DateTime.Now.Date.ToLongDateString() + "|First";
            }

            SendAPI.MQAPIDateNumber(strMaxNumber);
        }
    }
}
