namespace ProgramRelayFBD.PresentationLayer.Calibrating.PR100.Presenters;

/// <summary>
/// Канал в списке выбора: номер с нуля, имя с единицы и отметка.
/// </summary>
public sealed class ChannelPresenter
{
    public ChannelPresenter(int index)
    {
        Index = index;
    }

    public int Index { get; }

    public string Name => "Вход " + (Index + 1);

    public bool IsSelected { get; set; }

    public override string ToString() => Name;
}
