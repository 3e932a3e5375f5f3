/*
 * Lets a command handle hyperlink clicks anywhere inside the element. The element catches the
 * bubbling RequestNavigate event and passes the link's Uri to Command when it can execute. The
 * event is marked handled in every case, so handlers higher on the route never see it, even when
 * no command is set.
 */
using System.Windows;
using System.Windows.Documents;
using System.Windows.Navigation;
using Microsoft.Xaml.Behaviors;

namespace ProgramRelayFBD.InfrastructureLayer.PresentationLayer.Behavior;

/// <summary>
/// Runs the command with the address of a link clicked in the element's content, instead of
/// navigating to it.
/// </summary>
public sealed class HyperlinkCommandBehavior : Behavior<FrameworkElement>
{
    public static readonly DependencyProperty CommandProperty =
        DependencyProperty.Register(nameof(Command), typeof(System.Windows.Input.ICommand), typeof(HyperlinkCommandBehavior));

    public System.Windows.Input.ICommand Command
    {
        get => (System.Windows.Input.ICommand)GetValue(CommandProperty);
        set => SetValue(CommandProperty, value);
    }

    protected override void OnAttached()
    {
        base.OnAttached();
        // Registering for the routed event on the element means links nested at any depth in its
        // content reach this handler.
        AssociatedObject.AddHandler(Hyperlink.RequestNavigateEvent, new RequestNavigateEventHandler(OnRequestNavigate));
    }

    protected override void OnDetaching()
    {
        AssociatedObject.RemoveHandler(Hyperlink.RequestNavigateEvent, new RequestNavigateEventHandler(OnRequestNavigate));
        base.OnDetaching();
    }

    private void OnRequestNavigate(object sender, RequestNavigateEventArgs e)
    {
        if (Command?.CanExecute(e.Uri) == true)
        {
            Command.Execute(e.Uri);
        }
        e.Handled = true;
    }
}
