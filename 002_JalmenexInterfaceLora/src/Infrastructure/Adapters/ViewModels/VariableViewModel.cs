/*
 * Holds the display texts of one variable row (name, type, register address and comment) plus a
 * validity flag that starts as true. Each setter raises a change notification even when the value
 * is unchanged. VariableId is set once at creation and links the row to its domain model.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace Jalmenex.InterfaceLora.Infrastructure.Adapters.ViewModels
{
    internal sealed class VariableViewModel : ObservableObject
    {
        private string _name { get; set; }

        private string _type { get; set; }

        private string _register { get; set; }

        private string _comment { get; set; }

        private bool _isValid { get; set; }

        public VariableViewModel()
        {
            _isValid = true;
        }

        /// <summary>
        /// The presenter uses this id to find the matching domain variable.
        /// </summary>
        public Guid VariableId { get; init; }

        public string Name
        {
            get => _name;
            set
            {
                _name = value;
                OnPropertyChanged(nameof(Name));
            }
        }

        public string Type
        {
            get => _type;
            set
            {
                _type = value;
                OnPropertyChanged(nameof(Type));
            }
        }

        public string Register
        {
            get => _register;
            set
            {
                _register = value;
                OnPropertyChanged(nameof(Register));
            }
        }

        public string Comment
        {
            get => _comment;
            set
            {
                _comment = value;
                OnPropertyChanged(nameof(Comment));
            }
        }

        public bool IsValid
        {
            get => _isValid;
            set
            {
                _isValid = value;
                OnPropertyChanged(nameof(IsValid));
            }
        }
    }
}
