/*
 * Loads port names and run settings from the application settings once, on first use of the class.
 */
using System;

namespace GalviLor
{
    public class AppConfig
    {
        public static string WeightPort = System.Configuration.ConfigurationManager.AppSettings["WeightPort"];
        public static string MachinePort = System.Configuration.ConfigurationManager.AppSettings["MachinePort"];
        /// <summary>
        /// A missing key gives 0; values outside 0–255 throw.
        /// </summary>
        public static byte OperatorPosition = Convert.ToByte(System.Configuration.ConfigurationManager.AppSettings["OperatorPosition"]);
        public static int RunWeight = Convert.ToInt32(System.Configuration.ConfigurationManager.AppSettings["RunWeight"]);
        /// <summary>
        /// Only exactly "1" sets true; a missing key throws on first use.
        /// </summary>
        public static bool IsHandCheck = System.Configuration.ConfigurationManager.AppSettings["IsHandCheck"].Equals("1");
    }
}
