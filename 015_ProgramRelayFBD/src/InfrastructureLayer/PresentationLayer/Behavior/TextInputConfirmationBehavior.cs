/*
 * Treats leaving a TextBox as confirming its input and passes the current text to a bound command.
 * Losing focus runs the command. Enter runs it and then moves focus to the next element. A mouse
 * press anywhere else in the window while the box has keyboard focus also moves focus away, which
 * raises LostFocus and so confirms the input.
 */
using Microsoft.Xaml.Behaviors;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace ProgramRelayFBD.InfrastructureLayer.PresentationLayer.Behavior;

/// <summary>
/// Поведение подтверждения завершения ввода.
/// При переходе фокуса с текстового поля запускается команда.
/// При нажатии "Enter" запускается команда, и текстовое поле теряет фокус.
/// </summary>
internal sealed class TextInputConfirmationBehavior : Behavior<TextBox>
{
    public static readonly DependencyProperty CommandProperty =
        DependencyProperty.Register(nameof(Command), typeof(System.Windows.Input.ICommand), typeof(TextInputConfirmationBehavior));

    /// <summary>
    /// Команда, запускаемая при подтверждении ввода. В качестве параметра получает текст поля.
    /// </summary>
    public System.Windows.Input.ICommand Command
    {
        get => (System.Windows.Input.ICommand)GetValue(CommandProperty);
        set => SetValue(CommandProperty, value);
    }

    protected override void OnAttached()
    {
        base.OnAttached();

        AssociatedObject.LostFocus += OnLostFocus;
        AssociatedObject.KeyDown += OnKeyDown;
        AssociatedObject.Loaded += OnLoaded;
        AssociatedObject.Unloaded += OnUnloaded;
    }

    protected override void OnDetaching()
    {
        base.OnDetaching();

        AssociatedObject.LostFocus -= OnLostFocus;
        AssociatedObject.KeyDown -= OnKeyDown;
        AssociatedObject.Loaded -= OnLoaded;
        AssociatedObject.Unloaded -= OnUnloaded;
    }

    /// <summary>
    /// The window can be found only once the box is in a window's visual tree, so the window
    /// handler is added on Loaded rather than in OnAttached.
    /// </summary>
    private void OnLoaded(object sender, RoutedEventArgs e)
    {
        var window = Window.GetWindow(AssociatedObject);
        if (window is not null)
        {
            window.PreviewMouseDown += OnWindowPreviewMouseDown;
        }
    }

    /// <summary>
    /// Removes the handler from the window the box is leaving, so that window no longer refers to
    /// this behavior.
    /// </summary>
    private void OnUnloaded(object sender, RoutedEventArgs e)
    {
        var window = Window.GetWindow(AssociatedObject);
        if (window is not null)
        {
            window.PreviewMouseDown -= OnWindowPreviewMouseDown;
        }
    }

    private void OnWindowPreviewMouseDown(object sender, MouseButtonEventArgs e)
    {
        // Clicks on the box itself, such as placing the caret, do not end input, and nothing
        // happens when the box does not have keyboard focus.
        if (!AssociatedObject.IsKeyboardFocused || AssociatedObject.IsMouseOver)
        {
            return;
        }

        AssociatedObject.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
    }

    private void OnLostFocus(object sender, RoutedEventArgs e)
    {
        ExecuteCommand();
    }

    private void OnKeyDown(object sender, KeyEventArgs e)
    {
        // Only Enter confirms; every other key is left to the TextBox.
        if (e.Key != Key.Enter)
        {
            return;
        }

        ExecuteCommand();

        AssociatedObject.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
    }

    private void ExecuteCommand()
    {
        // The same text is passed to CanExecute and to Execute; a missing command, or a false
        // result from CanExecute, skips execution.
        if (Command?.CanExecute(AssociatedObject.Text) ?? false)
        {
            Command.Execute(AssociatedObject.Text);
        }
    }
}
