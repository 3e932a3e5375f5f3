using System;
using System.Drawing;
using System.Windows.Forms;
using Nevron.Diagram;
using Nevron.Diagram.WinForm;

namespace ProgramRelayFBD.InfrastructureLayer.Components.Library
{
    /// <summary>
    /// Opens a library document as a tab of the library browser.
    /// </summary>
    internal sealed class AddLibraryComponentTabService
    {
        private readonly NLibraryBrowser _libraryBrowser;

        public AddLibraryComponentTabService(NLibraryBrowser libraryBrowser)
        {
            _libraryBrowser = libraryBrowser ?? throw new ArgumentNullException(nameof(libraryBrowser));
        }

        /// <summary>
        /// The name of the tab is the alias by which the library presenter finds the group again.
        /// </summary>
        public NLibraryGroup AddTabFromDocument(NLibraryDocument document, string name, Image image, Image smallImage)
        {
            var group = _libraryBrowser.OpenLibraryGroup(document);
            group.Name = name;
            group.Image = image;
            group.SmallImage = smallImage;
            return group;
        }
    }
}
