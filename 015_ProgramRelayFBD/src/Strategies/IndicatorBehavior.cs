/*
 * Sizes and shows the form's status-bar indicators for a device, taking each usage panel's
 * progress maximum from the device architecture and its storage descriptions. The retain and stack
 * panels are shown or hidden later on the window's thread through BeginInvoke. Their toggle
 * commands, found by the StatusPanelState in each command's tag, are enabled or disabled at once.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using CommunicationLayer;
using MainForm.ResourceReader.Properties;
using Monitor.PresentationLayer;
using Nevron.UI.WinForm.Controls;
using ProgramRelayFBD.DomainLayer.Interfaces;
using ProgramRelayFBD.DomainLayer.OnlineDebugging;
using ProgramRelayFBD.PresentationLayer;
using Setting.ProjectOptions;
using ProgramRelayFBD.ApplicationLayer.AdditionalClasses;
using ProgramRelayFBD.Helper;

namespace ProgramRelayFBD.Strategies
{
    internal static class IndicatorBehavior
    {
        internal static void InitializeIndicators(this IFormView mainForm, Jalmenex.ProgrammableRelay.DeviceDescription description)
        {
            var architecture = description.Architecture;
            // A negative StackDepth marks a device without a stack; zero still counts as present,
            // so -1 hides the stack indicator while 0 shows it.
            var stackVisibled = architecture.StackDepth >= 0;
            if (stackVisibled)
                mainForm.GetStatusPanel(TypeStatusPanel.Stack).SetMaxValueProgress(architecture.StackDepth);
            mainForm.GetStatusPanel(TypeStatusPanel.Variable).SetMaxValueProgress(architecture.MaxCountVariable);
            mainForm.GetStatusPanel(TypeStatusPanel.FunctionalBlock).SetMaxValueProgress(architecture.MaxCountFB);

            var retainPanel = mainForm.GetStatusPanel(TypeStatusPanel.Retain);
            var stackPanel = mainForm.GetStatusPanel(TypeStatusPanel.Stack);

            // Retain becomes available only if the architecture lists a Retain storage; if several
            // are listed, the last one's size sets the maximum.
            var retainVisibled = false;
            foreach (var storageDescription in architecture.StorageDescriptions)
            {
                // Storage types other than these three leave their panels untouched.
                switch (storageDescription.StorageType)
                {
                    case Jalmenex.ProgrammableRelay.StorageType.Eeprom: //Rom
                        mainForm.GetStatusPanel(TypeStatusPanel.Rom).SetMaxValueProgress(
                            storageDescription.Size);
                        break;
                    case Jalmenex.ProgrammableRelay.StorageType.Ram: //Ram
                        // A negative RAM size falls back to the device family's MaxRamSize, so a
                        // size of -1 uses that family limit.
                        mainForm.GetStatusPanel(TypeStatusPanel.Ram).SetMaxValueProgress(
                            storageDescription.Size < 0 ? description.DeviceFamily.MaxRamSize : storageDescription.Size);
                        break;
                    case Jalmenex.ProgrammableRelay.StorageType.Retain:
                        retainVisibled = true;
                        retainPanel.SetMaxValueProgress(storageDescription.Size);
                        break;
                }
            }
            ((IWindow) mainForm).Window.BeginInvoke((MethodInvoker) (() =>
            {
                // Queued with BeginInvoke, so this runs later on the window's thread; the command
                // enabling below does not wait for it.
                ChangeStatusPanelVisibled(retainPanel, VisibledStatusPanel.Retain, retainVisibled, mainForm);
                ChangeStatusPanelVisibled(stackPanel, VisibledStatusPanel.Stack, stackVisibled, mainForm);
            }
                    ));

            var command = FindCommand(retainPanel, mainForm);
            if (command != null)
                command.Enabled = retainVisibled;
            command = FindCommand(stackPanel, mainForm);
            if (command != null)
                command.Enabled = stackVisibled;
        }

        static NCommand FindCommand(NStatusBarPanel statusPanel, IFormView mainForm)
        {
            // Returns the first command whose tag holds a StatusPanelState pointing at this panel,
            // or null if none does.
            return Array.Find(mainForm.CommandsStatusPanel,
                item =>
                {
                    var state = item.Properties.Tag as StatusPanelState;
                    return state != null && state.Panel == statusPanel;
                });
        }

        static void ChangeStatusPanelVisibled(NStatusBarPanel panel, VisibledStatusPanel visibledStatus,
            bool visibled,
            IFormView mainForm)
        {
            // An unavailable panel is always hidden; an available one is shown only if the user's
            // StateStatusPanels flags include it, and otherwise keeps its current visibility.
            if (!visibled)
            {
                mainForm.HideStatusPanel(panel);
                return;
            }
            if ((mainForm.StateStatusPanels & visibledStatus) != VisibledStatusPanel.None)
                mainForm.ShowStatusPanel(panel);
        }
    }
}
