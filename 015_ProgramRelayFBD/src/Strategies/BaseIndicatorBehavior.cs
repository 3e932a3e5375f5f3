/*
 * Sets up the status bar indicators for a selected device. Each strategy sets the maximum of the
 * stack, variable, functional-block and storage progress panels from the device architecture, then
 * shows or hides the retain and stack panels and enables their commands to match. The base class
 * holds the shared helpers for finding the command bound to a panel and applying a panel's
 * visibility against the user's panel flags. The Series200 strategy differs from the default only
 * in taking the RAM maximum from the device family and treating a zero-size retain storage as
 * absent.
 */
using System;
using System.Windows.Forms;
using Nevron.UI.WinForm.Controls;
using Jalmenex.ProgrammableRelay;

namespace ProgramRelayFBD.Strategies
{
    internal abstract class BaseIndicatorBehavior
    {
        internal abstract void Initialize(DeviceDescription description, IFormView mainForm);

        /// <summary>
        /// Returns the command whose Tag is a StatusPanelState for this very panel instance,
        /// compared by reference, or null when none matches.
        /// </summary>
        protected static NCommand FindCommand(NStatusBarPanel statusPanel, IFormView mainForm)
        {
            return Array.Find(mainForm.CommandsStatusPanel, item =>
                {
                    var panelState = item.Properties.Tag as StatusPanelState;
                    return panelState != null && ReferenceEquals(panelState.Panel, statusPanel);
                });
        }

        /// <summary>
        /// Hiding is unconditional, but showing requires the panel's flag in StateStatusPanels, so
        /// a panel the user turned off stays hidden; when visibility is wanted and the flag is
        /// clear, the panel is left as it is.
        /// </summary>
        protected static void ChangeStatusPanelVisibled(NStatusBarPanel panel, VisibledStatusPanel visibledStatus,
                                                        bool visibled, IFormView mainForm)
        {
            if (!visibled)
            {
                mainForm.HideStatusPanel(panel);
            }
            else if ((mainForm.StateStatusPanels & visibledStatus) != 0)
            {
                mainForm.ShowStatusPanel(panel);
            }
        }
    }

    internal sealed class DefaultIndicatorBehavior : BaseIndicatorBehavior
    {
        internal override void Initialize(DeviceDescription description, IFormView mainForm)
        {
            var arch = description.Architecture;
            // A negative StackDepth marks a device without a stack; for example, -1 hides the
            // stack panel, disables its command and leaves its maximum unset.
            var stackVisibled = arch.StackDepth >= 0;

            if (stackVisibled)
            {
                Form1.SetMaxValueProgress(mainForm.GetStatusPanel(TypeStatusPanel.Stack), arch.StackDepth);
            }
            Form1.SetMaxValueProgress(mainForm.GetStatusPanel(TypeStatusPanel.Variable), arch.MaxCountVariable);
            Form1.SetMaxValueProgress(mainForm.GetStatusPanel(TypeStatusPanel.FunctionalBlock), arch.MaxCountFB);
            var retainPanel = mainForm.GetStatusPanel(TypeStatusPanel.Retain);
            var stackPanel = mainForm.GetStatusPanel(TypeStatusPanel.Stack);
            var retainVisibled = false;
            // Storage types other than flash, RAM and retain are ignored; with repeated entries of
            // one type the last size set wins, while any retain entry makes the retain panel
            // visible.
            foreach (var item in arch.StorageDescriptions)
            {
                switch (item.StorageType)
                {
                    case StorageType.Flash:
                        Form1.SetMaxValueProgress(mainForm.GetStatusPanel(TypeStatusPanel.Rom), item.Size);
                        break;
                    case StorageType.Ram:
                        Form1.SetMaxValueProgress(mainForm.GetStatusPanel(TypeStatusPanel.Ram), item.Size);
                        break;
                    case StorageType.Retain:
                        retainVisibled = true;
                        Form1.SetMaxValueProgress(retainPanel, item.Size);
                        break;
                }
            }

            // Visibility is posted to the window's thread with BeginInvoke and runs later, whereas
            // the command states below are set immediately on the calling thread.
            mainForm.Window.BeginInvoke((MethodInvoker)(() =>
                {
                    ChangeStatusPanelVisibled(retainPanel, VisibledStatusPanel.Retain, retainVisibled, mainForm);
                    ChangeStatusPanelVisibled(stackPanel, VisibledStatusPanel.Stack, stackVisibled, mainForm);
                }));

            // Disable or enable command on status bar.
            var command = FindCommand(retainPanel, mainForm);
            // A panel with no bound command is skipped.
            if (command != null)
            {
                command.Enabled = retainVisibled;
            }
            command = FindCommand(stackPanel, mainForm);
            if (command != null)
            {
                command.Enabled = stackVisibled;
            }
        }
    }

    internal sealed class Series200IndicatorBehavior : BaseIndicatorBehavior
    {
        internal override void Initialize(DeviceDescription description, IFormView mainForm)
        {
            var arch = description.Architecture;
            var stackVisibled = arch.StackDepth >= 0;

            if (stackVisibled)
            {
                Form1.SetMaxValueProgress(mainForm.GetStatusPanel(TypeStatusPanel.Stack), arch.StackDepth);
            }
            Form1.SetMaxValueProgress(mainForm.GetStatusPanel(TypeStatusPanel.Variable), arch.MaxCountVariable);
            Form1.SetMaxValueProgress(mainForm.GetStatusPanel(TypeStatusPanel.FunctionalBlock), arch.MaxCountFB);
            var retainPanel = mainForm.GetStatusPanel(TypeStatusPanel.Retain);
            var stackPanel = mainForm.GetStatusPanel(TypeStatusPanel.Stack);
            var retainVisibled = false;
            foreach (var item in arch.StorageDescriptions)
            {
                switch (item.StorageType)
                {
                    case StorageType.Flash:
                        Form1.SetMaxValueProgress(mainForm.GetStatusPanel(TypeStatusPanel.Rom), item.Size);
                        break;
                    case StorageType.Ram:
                        // The RAM maximum comes from the device family rather than from this
                        // storage entry's size.
                        Form1.SetMaxValueProgress(mainForm.GetStatusPanel(TypeStatusPanel.Ram), description.DeviceFamily.MaxRamSize);
                        break;
                    case StorageType.Retain:
                        // Unlike the default behavior, a retain entry of size 0 keeps the panel
                        // hidden and its command disabled; the last retain entry decides.
                        retainVisibled = item.Size > 0;
                        Form1.SetMaxValueProgress(retainPanel, item.Size);
                        break;
                }
            }

            mainForm.Window.BeginInvoke((MethodInvoker)(() =>
            {
                ChangeStatusPanelVisibled(retainPanel, VisibledStatusPanel.Retain, retainVisibled, mainForm);
                ChangeStatusPanelVisibled(stackPanel, VisibledStatusPanel.Stack, stackVisibled, mainForm);
            }));

            // Disable or enable command on status bar.
            var command = FindCommand(retainPanel, mainForm);
            if (command != null)
            {
                command.Enabled = retainVisibled;
            }
            command = FindCommand(stackPanel, mainForm);
            if (command != null)
            {
                command.Enabled = stackVisibled;
            }
        }
    }
}
