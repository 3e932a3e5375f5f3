/*
 * Code-behind of a popup message window based on BasePopupMessageView; its constructor only loads
 * the XAML layout.
 */
using System.Diagnostics.CodeAnalysis;

namespace ProgramRelayFBD.InfrastructureLayer.PresentationLayer.Views
{
    [SuppressMessage("Style", "IDE0044:Добавьте модификатор \"только для чтения\"", Justification = "xaml")]
    public partial class InformationMessageWindow : BasePopupMessageView
    {
        public InformationMessageWindow()
        {
            InitializeComponent();
        }
    }
}
