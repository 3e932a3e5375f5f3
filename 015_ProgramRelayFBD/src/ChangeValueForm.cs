/*
 * Shows a modal dialog where the user types a new value as text. The constructor records the
 * runtime type of the starting value and takes the label and caption from a presenter. OK passes
 * the text and that type to the presenter, and closes with OK only if Aply returns. Argument,
 * format and overflow errors show a message and keep the dialog open. Two static helpers reuse the
 * dialog for password entry.
 */
using System;
using System.Windows.Forms;
using Jalmenex.ExternalInterfaces;
using Jalmenex.MessageBox;
using Nevron.UI.WinForm.Controls;

namespace ProgramRelayFBD
{
	/// <summary>
	/// Форма диалога ввода значаемия свойства графического блока
	/// </summary>
	public partial class ChangeValueForm : NForm 
	{
		/// <summary>
		/// Тип значениия.  Новое введенное значение преобразуется к этому типу
		/// </summary>
		private readonly Type typeValue;

		/// <summary>
		/// Supplies the label and caption, and is what Aply hands the text to.
		/// </summary>
		private readonly IChangeValuePresenter presenter;
		

		/// <summary>
		/// Конструктор 
		/// </summary>
		public ChangeValueForm()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Конструктор 
		/// </summary>
		/// <param name="value">Значаемия свойства</param>
        public ChangeValueForm(object value, IChangeValuePresenter presenter) : this()
        {
            // value must not be null, since GetType is called on it.
            typeValue = value.GetType();
            this.presenter = presenter;
            textValue.Text = value.ToString();
            textValue.SelectAll();
            labelInput.Text = presenter.TextInput;
            Text = presenter.Title;
        }

		/// <summary>
		/// Обработчик кнопки Ок
		/// </summary>
		private void OnOK(object sender, EventArgs e)
		{
			try
			{
				presenter.Aply(textValue.Text,typeValue);
				// Reached only when Aply did not throw, so rejected input leaves the dialog open
				// for correction.
				DialogResult = DialogResult.OK;
			}
			catch(ArgumentException ex)
			{
				MessageBoxEx.Show(ex.Message,Brand.Current.AppTitle, MessageBoxButtons.OK,
                    JalmenexSystemImages.Exclamation, this);
			}
			catch(FormatException ex)
			{
				MessageBoxEx.Show(ex.Message,Brand.Current.AppTitle, MessageBoxButtons.OK,
                    JalmenexSystemImages.Exclamation, this);
			}
			catch(OverflowException ex)
			{
				MessageBoxEx.Show(ex.Message,Brand.Current.AppTitle, MessageBoxButtons.OK,
                    JalmenexSystemImages.Exclamation, this);
			}
		}

	    public static bool? ShowVerifyPassword(IWin32Window parent, string password)
	    {
	        VerifyPasswordPresenter presenter = new VerifyPasswordPresenter(password);
	        // An empty starting string makes typeValue string, so the text is passed to the
	        // presenter as a string.
	        using (ChangeValueForm form = new ChangeValueForm(string.Empty, presenter))
	        {
	            if (form.ShowDialog(parent) == DialogResult.OK)
	            {
                    return (bool?)presenter.Result;
	            }
	        }
	        // Returned when the dialog is cancelled, as opposed to a false presenter Result.
	        return null;
	    }

        public static string ShowEnterPasswordDialog(IWin32Window parent)
        {
            VerifyPasswordPresenter presenter = new VerifyPasswordPresenter(string.Empty);
            using (ChangeValueForm form = new ChangeValueForm(string.Empty, presenter))
            {
                // Returns the typed text unchanged on OK and null on cancel.
                return form.ShowDialog(parent) == DialogResult.OK ? form.textValue.Text : null;
            }
        }
	}
}
