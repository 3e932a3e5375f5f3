/*
 * Dialog filter tails in "text|pattern" form. Each one begins with a space so a label can be put
 * in front.
 */
namespace Jalmenex.DeviceTemplates.DomainLayer
{
    public static class FileExtensionFilter
    {
        public const string AllFiles = " (*.*)|*.*";
        public const string TemplatesVer2 = " (*.dvtpe)|*.dvtpe";
        public const string TemplatesVer1And2 = " (*.dvtpe;.dvtp)|*.dvtpe;*.dvtp|";
    }
}
