using System.Collections.Generic;
using Nevron.UI.WinForm.Controls;

namespace ProgramRelayFBD.DomainLayer.Interfaces;

/// <summary>
/// Feeds the variable selection dialog. Description refers to SelectedVariableDescription.
/// </summary>
public interface IVariableCollectionViewModel
{
    // Текущий элемент в списке переменных, выбранный в диалоге
    VariableInfoBaseDecorator SelectedVariableDescription { get; set; }

    // Описание переменной
    string Description { get; }

    // Получить список древовидных узлов для отображения
    IEnumerable<NTreeNode> GetTreeNodes(IList<NTreeListColumn> columns);

    // Получить коллекцию переменных
    IEnumerable<VariableInfoBaseDecorator> GetVariableDecorators();
}
