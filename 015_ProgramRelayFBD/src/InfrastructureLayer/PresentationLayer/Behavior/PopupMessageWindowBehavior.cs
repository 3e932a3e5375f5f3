/*
 * Fades the attached window in, from fully transparent to fully opaque, over one second each time
 * it raises Loaded.
 */
using System;
using System.Windows;
using System.Windows.Media.Animation;
using Microsoft.Xaml.Behaviors;

namespace ProgramRelayFBD.InfrastructureLayer.PresentationLayer.Behavior;

/// <summary>
/// Поведение окна всплывающего сообщения.
/// </summary>
public sealed class PopupMessageWindowBehavior : Behavior<Window>
{
    protected override void OnAttached()
    {
        base.OnAttached();

        AssociatedObject.Loaded += StartLoadingAnimation;
    }

    protected override void OnDetaching()
    {
        base.OnDetaching();

        AssociatedObject.Loaded -= StartLoadingAnimation;
    }

    private void StartLoadingAnimation(object sender, RoutedEventArgs e)
    {
        // With the default fill behavior the animation keeps Opacity at 1 after it ends, so later
        // local changes to Opacity have no visible effect.
        var animation = new DoubleAnimation(0, 1, TimeSpan.FromSeconds(1));

        AssociatedObject.BeginAnimation(UIElement.OpacityProperty, animation);
    }
}
