/*
 * Holds constants, service base addresses and user and session values that the rest of the program
 * reads as static members. The static fields are set once, when the type is first used, so values
 * read from stored settings show the settings as they were at that moment.
 */
using NAudio.Wave;
using System;

namespace ralrinia.Common
{
    public class APP
    {
        public const string AppName = "ralrinia";
        public const string CurrentVersion = "1.1.7";
        public const string AppId = "YOUR_APP_ID";
        public const string WinKeyPreFix = "winp";
        /// <summary>
        /// These playback objects are instance fields, so each APP instance has its own output
        /// device and reader, unlike the shared static data below.
        /// </summary>
        public IWavePlayer _device;
        public MediaFoundationReader _reader;
        public APP()
        {
        }

        public static String AdvertiseCode = String.Empty;
        public static String TxRecordKey = String.Empty;
        public static String TxRecordID = String.Empty;



        public static String MachineId = Utils.UserInfo.GetSettingString("machineId");
        public static String Platform = "win";
        public static String UserId = Utils.UserInfo.GetSettingString("userid");
        public static String UserName = Utils.UserInfo.GetSettingString("userName");
        public static String UserImage = Utils.UserInfo.GetSettingString("userImage");
        public static String SessionId = Utils.UserInfo.GetSettingString("sid");
        public static String Telephone = Utils.UserInfo.GetSettingString("telephone");
        public static String VipStatus = Utils.UserInfo.GetSettingString("vipStatus");
        public static String SvipStatus = Utils.UserInfo.GetSettingString("isinsvip");
        public static String VipEndTime = Utils.UserInfo.GetSettingString("vipendtime");
        public static String SvipEndTime = Utils.UserInfo.GetSettingString("svipendtime");

        public static String Version = "4.0";
        /// <summary>
        /// Milliseconds since the Unix epoch, worked out once when the type is set up and never
        /// refreshed. For example, 1.5 seconds past the epoch gives "1500".
        /// </summary>
        public static String TimeStamp = Convert.ToInt64((DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, 0)).TotalMilliseconds).ToString();//时间戳
        public static string BaseUrl_data = "http://wibiz.dubbing.example";
        public static string BaseUrl_mainData = "http://windows.dubbing.example";//配音 API入口
        public static string Share_mainData = "https://sslwxbd.dubapp.example/share/share";//分享 API入口
        public static string BaseUrl_advertisement = "https://sslwxbd.dubapp.example/bizad/ad/winwebtts";//广告入口
    }
}
