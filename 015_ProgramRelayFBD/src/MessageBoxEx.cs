/*
 * Shows message boxes built as Nevron task dialogs. Every other public Show overload builds a
 * dialog through CreateTaskDialog, which turns line breaks into <br/>, applies a fixed layout and
 * adds the buttons for a MessageBoxButtons value. The dialog is then passed to Show(NTaskDialog,
 * IWin32Window), which centers it on the owner or the screen, runs it and maps the id of the
 * clicked button back to a DialogResult. The overloads differ only in owner, footer, verification
 * check box, hyperlink handler and custom buttons.
 */
using Nevron.GraphicsCore;
using Nevron.UI;
using Nevron.UI.WinForm.Controls;
using Jalmenex.ExternalInterfaces;
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace ProgramRelayFBD
{
    public static class MessageBoxEx
    {
        /// <summary>
        /// check works both ways: its value going in sets the verification box, and after the
        /// dialog closes it receives the box's final state.
        /// </summary>
        public static DialogResult Show(IWin32Window owner, string content, string title, MessageBoxButtons buttons, Image image, string verificationText, ref bool check)
        {
            using NTaskDialog taskDialog = CreateTaskDialog(content, title, null, buttons, image, verificationText: verificationText);
            taskDialog.Verification.CheckState = check ? CheckState.Checked : CheckState.Unchecked;
            DialogResult result = Show(taskDialog, owner);
            check = taskDialog.Verification.CheckState == CheckState.Checked;

            return result;
        }

        public static DialogResult Show(IWin32Window owner, string content, string title, MessageBoxButtons buttons, Image image)
        {
            using var taskDialog = CreateTaskDialog(content, title, null, buttons, image);
            return Show(taskDialog, owner);
        }

        public static DialogResult Show(IWin32Window owner, string content, string title, MessageBoxButtons buttons, Image image, Action<NHyperLinkEventArgs> hyperLinkAction)
        {
            // A null handler is rejected before any dialog is built.
            if (hyperLinkAction == null)
            {
                throw new ArgumentNullException(nameof(hyperLinkAction));
            }

            using var taskDialog = CreateTaskDialog(content, title, null, buttons, image);
            // The handler receives only the event args, and it stays attached only for the
            // lifetime of this disposable dialog.
            taskDialog.Content.HyperLinkClick += (sender, args) => hyperLinkAction(args);
            return Show(taskDialog, owner);
        }

        /// <summary>
        /// With no owner, this overload and the next one center the dialog on the screen.
        /// </summary>
        public static DialogResult Show(string content, string title, string footer, MessageBoxButtons buttons, Image image)
        {
            using var taskDialog = CreateTaskDialog(content, title, footer, buttons, image);
            return Show(taskDialog, null);
        }

        public static DialogResult Show(string content, string title, MessageBoxButtons buttons, Image image)
        {
            using var taskDialog = CreateTaskDialog(content, title, null, buttons, image);
            return Show(taskDialog, null);
        }

        /// <summary>
        /// Each caption's enum value serves as both the button Id and the Tag, so the result
        /// mapping in Show applies. Only OK, Cancel, Yes, No and Retry map to a DialogResult; any other
        /// value comes back as None.
        /// </summary>
        public static DialogResult Show(string content, string title, System.Collections.Generic.IEnumerable<(string Caption, TaskDialogButtons ButtonValue)> customButtons, Image image)
        {
            using var taskDialog = CreateTaskDialog(content, title, null, MessageBoxButtons.OK, image);
            // This replaces the single OK button that CreateTaskDialog added, so only the given
            // buttons appear, and an empty sequence leaves the dialog without any.
            taskDialog.UserButtons = customButtons.Select(b => new NPushButtonElement
            {
                Text = b.Caption,
                Tag = b.ButtonValue,
                Id = (int)b.ButtonValue
            }).ToArray();
            return Show(taskDialog, null);
        }

        static NTaskDialog CreateTaskDialog(string content, string title, string footer, MessageBoxButtons buttons, Image image, TaskDialogButtons defaultButton = 0, string verificationText = null)
        {
            // Only Environment.NewLine is replaced. For example, on Windows "A\r\nB" becomes
            // "A<br/>B", while a lone "\n" stays as it is. A null content throws here.
            var encodedContent = content.Replace(Environment.NewLine, "<br/>");
            var taskDialog = new MessageTaskDialog
            {
                Verification = { Text = verificationText },
                Title = title
            };
            // The footer is set only when its text is non-empty, so null or "" leaves the footer
            // untouched.
            if (!string.IsNullOrEmpty(footer))
            {
                taskDialog.Footer.Text = footer;
            }

            // The width of 380, the 32x32 image and the 8-pixel spacing are the same for every
            // dialog built here.
            taskDialog.PreferredWidth = 380;
            taskDialog.Content.Text = encodedContent;
            taskDialog.Content.Image = image;
            taskDialog.Content.ImageTextSpacing = 8;
            taskDialog.Content.ImageSize = new NSize(32, 32);

            // Values not listed, such as AbortRetryIgnore, match no case and add no buttons.
            switch (buttons)
            {
                case MessageBoxButtons.OK:
                    taskDialog.UserButtons = new[] { GetButton(TaskDialogButtons.OK) };
                    break;
                case MessageBoxButtons.YesNo:
                    taskDialog.UserButtons = new[] { GetButton(TaskDialogButtons.Yes), GetButton(TaskDialogButtons.No) };
                    break;
                case MessageBoxButtons.YesNoCancel:
                    taskDialog.UserButtons = new[] { GetButton(TaskDialogButtons.Yes), GetButton(TaskDialogButtons.No), GetButton(TaskDialogButtons.Cancel) };
                    break;
                case MessageBoxButtons.OKCancel:
                    taskDialog.UserButtons = new[] { GetButton(TaskDialogButtons.OK), GetButton(TaskDialogButtons.Cancel) };
                    break;
                case MessageBoxButtons.RetryCancel:
                    taskDialog.UserButtons = new[] { GetButton(TaskDialogButtons.Retry), GetButton(TaskDialogButtons.Cancel) };
                    break;
            }

            // Zero means no default button. Any other value becomes the default id, which matches
            // because GetButton uses the same enum value as each button's Id.
            if (defaultButton != 0)
            {
                taskDialog.DefaultButtonId = (int)defaultButton;
            }
            return taskDialog;
        }

        public static DialogResult Show(NTaskDialog taskDialog, IWin32Window owner)
        {
            // A null owner centers the dialog on the screen; otherwise it is centered on the
            // owner.
            taskDialog.DisplayPosition = owner == null
                ? TaskDialogDisplayPosition.CenterScreen
                : TaskDialogDisplayPosition.CenterParent;
            // The int returned by the dialog is turned into TaskDialogButtons without validation.
            // For example, clicking the Yes button returns (int)TaskDialogButtons.Yes, and the
            // switch below maps that to DialogResult.Yes.
            var result = (TaskDialogButtons)System.Enum.ToObject(typeof(TaskDialogButtons), taskDialog.Show(owner, new NRectangle(PointF.Empty, new SizeF(100, 100))));
            switch (result)
            {
                case TaskDialogButtons.OK:
                    return DialogResult.OK;
                case TaskDialogButtons.Cancel:
                    return DialogResult.Cancel;
                case TaskDialogButtons.Yes:
                    return DialogResult.Yes;
                case TaskDialogButtons.No:
                    return DialogResult.No;
                case TaskDialogButtons.Retry:
                    return DialogResult.Retry;
                // Any unknown Id falls through to None.
                default:
                    return DialogResult.None;
            }
        }

        /// <summary>
        /// Builds one button whose Id is the enum value. None gives null, and any value besides the
        /// five handled ones throws ArgumentOutOfRangeException. The mapping in Show uses only the
        /// returned id, so the DialogResult held in Tag does not affect the result.
        /// </summary>
        static NPushButtonElement GetButton(TaskDialogButtons userButtons)
        {
            switch (userButtons)
            {
                case TaskDialogButtons.None:
                    return null;
                case TaskDialogButtons.OK:
                    // Only OK has a fixed caption; the other captions come from resources.
                    return new NPushButtonElement { Text = "OK", Id = (int)TaskDialogButtons.OK, Tag = DialogResult.OK };
                case TaskDialogButtons.Cancel:
                    return new NPushButtonElement { Text = Properties.Resources.String383, Id = (int)TaskDialogButtons.Cancel, Tag = DialogResult.Cancel };
                case TaskDialogButtons.Yes:
                    return new NPushButtonElement { Text = Properties.Resources.String175, Id = (int)TaskDialogButtons.Yes, Tag = DialogResult.Yes };
                case TaskDialogButtons.No:
                    return new NPushButtonElement { Text = Properties.Resources.No, Id = (int)TaskDialogButtons.No, Tag = DialogResult.No };
                case TaskDialogButtons.Retry:
                    return new NPushButtonElement { Text = Properties.Resources.RetryButton, Id = (int)TaskDialogButtons.Retry, Tag = DialogResult.Retry };
                default:
                    throw new ArgumentOutOfRangeException(nameof(userButtons), userButtons, null);
            }
        }
    }
}
