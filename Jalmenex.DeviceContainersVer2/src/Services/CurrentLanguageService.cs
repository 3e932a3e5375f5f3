using System.Globalization;

namespace Jalmenex.DeviceContainersVer2.Services
{
    /// <summary>
    /// Code of the language of the user interface as container descriptions write it: names in
    /// that language are kept under M followed by the code, strings in a STRINGS section opened
    /// with it. Russian, the language of the devices, is 0x82 and also stands for the languages
    /// that have no code; English is 0x81.
    /// </summary>
    public sealed class CurrentLanguageService
    {
        private const string RussianLanguageValue = "0x82";
        private const string EnglishLanguageValue = "0x81";

        public static CurrentLanguageService Instance { get; } = new CurrentLanguageService();

        private CurrentLanguageService()
        {
        }

        public string GetCurrentLanguageValue()
        {
            return CultureInfo.CurrentUICulture.TwoLetterISOLanguageName == "en" ? EnglishLanguageValue : RussianLanguageValue;
        }

        internal string GetDisplayNamePropertyName()
        {
            return "M" + GetCurrentLanguageValue();
        }
    }
}
