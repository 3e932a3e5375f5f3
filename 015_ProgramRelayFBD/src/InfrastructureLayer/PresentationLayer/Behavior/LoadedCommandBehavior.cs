/*
 * Runs a bound command with a null parameter each time the attached element raises Loaded, but
 * only if the command is set and CanExecute(null) returns true.
 */
using System.Windows;
using System.Windows.Input;
using Microsoft.Xaml.Behaviors;

namespace ProgramRelayFBD.InfrastructureLayer.PresentationLayer.Behavior;

/// <summary>
/// Запускает команду после загрузки окна.
/// </summary>
public sealed class LoadedCommandBehavior : Behavior<FrameworkElement>
{
    public static readonly DependencyProperty CommandProperty =
        DependencyProperty.Register(nameof(Command), typeof(System.Windows.Input.ICommand), typeof(LoadedCommandBehavior));

    /// <summary>
    /// Команда, которая запускается при загрузке окна.
    /// </summary>
    public System.Windows.Input.ICommand Command
    {
        get => (System.Windows.Input.ICommand)GetValue(CommandProperty);
        set => SetValue(CommandProperty, value);
    }

    protected override void OnAttached()
    {
        base.OnAttached();

        AssociatedObject.Loaded += OnLoaded;
    }

    protected override void OnDetaching()
    {
        base.OnDetaching();

        AssociatedObject.Loaded -= OnLoaded;
    }

    private void OnLoaded(object sender, RoutedEventArgs e)
    {
        // Loaded can fire again when the element re-enters the visual tree, so the command may run
        // more than once; a missing command is skipped silently.
        if (Command?.CanExecute(null) ?? false)
        {
            Command.Execute(null);
        }
    }
}
