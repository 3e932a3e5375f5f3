using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace Jalmenex.ExternalInterfaces
{
    /// <summary>
    /// Property grid whose toolbar buttons show images of the caller's choosing.
    /// </summary>
    public class PropertyGridEx : PropertyGrid
    {
        private Image _categoryIcon;
        private Image _sortIcon;
        private Image _pagesIcon;

        /// <summary>
        /// Image of the button that sorts by category.
        /// </summary>
        public Image CategoryIcon
        {
            get => _categoryIcon;
            set
            {
                _categoryIcon = value;
                SetButtonImage(0, value);
            }
        }

        /// <summary>
        /// Image of the button that sorts alphabetically.
        /// </summary>
        public Image SortIcon
        {
            get => _sortIcon;
            set
            {
                _sortIcon = value;
                SetButtonImage(1, value);
            }
        }

        /// <summary>
        /// Image of the button of the property pages.
        /// </summary>
        public Image PagesIcon
        {
            get => _pagesIcon;
            set
            {
                _pagesIcon = value;
                SetButtonImage(2, value);
            }
        }

        /// <summary>
        /// Sets the image of the button with the given index among the buttons of the toolbar;
        /// nothing happens when the grid has no such button.
        /// </summary>
        private void SetButtonImage(int index, Image image)
        {
            var toolStrip = Controls.OfType<ToolStrip>().FirstOrDefault();
            var button = toolStrip?.Items.OfType<ToolStripButton>().ElementAtOrDefault(index);
            if (button != null && image != null)
                button.Image = image;
        }
    }
}
