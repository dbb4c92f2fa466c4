using System;
using System.Configuration;
using DazzleUI2.Demo.util;
using Newtonsoft.Json;

namespace DazzleUI2.Demo.config
{
    /// <summary>
    /// Where results are written: beside the source file, or in the folder Path (no trailing
    /// backslash) when Myself is set; Srt also writes the subtitles.
    /// </summary>
    public class OutputSettings
    {
        public bool Myself { get; set; }
        public string Path { get; set; }
        public bool Srt { get; set; }
    }

    public static class ConfigMy
    {
        /// <summary>Engine keys and addresses, from App.config's appSettings.</summary>
        public static string APPID = ConfigurationManager.AppSettings["APPID"] ?? "";
        public static string SECRET_KEY = ConfigurationManager.AppSettings["SECRET_KEY"] ?? "";
        public static string BASE_URL = ConfigurationManager.AppSettings["BASE_URL"] ?? "";
        public static string ocr_x_appid = ConfigurationManager.AppSettings["ocr_x_appid"] ?? "";
        public static string iat_api_key = ConfigurationManager.AppSettings["iat_api_key"] ?? "";
        public static string iat_api_secret = ConfigurationManager.AppSettings["iat_api_secret"] ?? "";

        /// <summary>Bytes in one 40 ms frame of 16 kHz 16-bit mono audio.</summary>
        public static int CHUNCKED_SIZE = 1280;

        /// <summary>Pages per part when a PDF is split before conversion.</summary>
        public static int pdf2wordPages = 3;

        private static readonly string settingsFile = AppDomain.CurrentDomain.BaseDirectory + "settings.json";
        private static OutputSettings settings;

        public static OutputSettings GetSettings()
        {
            if (settings == null)
                settings = JsonConvert.DeserializeObject<OutputSettings>(JsonFileHelper.Read(settingsFile)) ?? new OutputSettings();
            return settings;
        }

        public static void SaveSettings()
        {
            JsonFileHelper.Write(settingsFile, JsonConvert.SerializeObject(GetSettings()));
        }
    }
}
