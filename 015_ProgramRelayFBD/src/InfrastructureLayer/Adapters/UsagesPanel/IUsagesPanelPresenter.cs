using Nevron.UI.WinForm.Controls;
using System.Windows.Forms;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.UsagesPanel;

/// <summary>
/// Presenter of the usages tree; the view binds the node collection and selection.
/// </summary>
public interface IUsagesPanelPresenter
{
    public NTreeNodeCollection TreeNodeCollection { get; set; }
    public NTreeNode SelectedTreeNode { get; set; }
    /// <summary>
    /// Событие на двойное нажатие по дереву найденных использований
    /// </summary>
    public void DoubleClickByTreeNode(NLightUIItem treeNode);
    /// <summary>
    /// Событие на нажатие клавиши на сформированном найденном использовании
    /// </summary>
    public void HandleKeyPress(KeyEventArgs args);
    /// <summary>
    /// Обновление панели использования
    /// </summary>
    public void RefreshUsagesPanel();
}
