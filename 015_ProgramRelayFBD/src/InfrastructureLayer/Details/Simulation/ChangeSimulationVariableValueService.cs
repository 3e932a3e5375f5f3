/*
 * Opens modal editor dialogs that let the user change a simulation variable's value: a single
 * unsigned or float number, or an array of unsigned, float or boolean elements. Each public method
 * wraps the old value or values in an editor view model and sets it as the DataContext of a
 * dialog, which numeric editors also get a character pattern. Only when the dialog returns true
 * does the method return true with the edited value; otherwise it returns false and hands back the
 * old value. Array methods first require equal counts of values and names, then build one row per
 * element. Both validators are created once and shared by every view model this instance builds.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using ProgramRelayFBD.ApplicationLayer.Simulation;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Converters;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Simulation.ViewModels;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Validation;
using ProgramRelayFBD.InfrastructureLayer.PresentationLayer.Views.Simulation;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.InfrastructureLayer.Details.Simulation
{
    internal class ChangeSimulationVariableValueService : IChangeSimulationVariableValueService
    {
        /// <summary>
        /// The character class matches any run of characters other than digits; it is passed to the
        /// numeric and array editors as their input pattern.
        /// </summary>
        private const string UintInputPattern = "[^0-9]+";
        /// <summary>
        /// Matches any run of characters outside digits, comma, dot, minus, plus, 'E' and 'e', so
        /// exponent forms such as "1.5E-3" contain no match.
        /// </summary>
        private const string FloatInputPattern = "[^0-9,\\.\\-Ee\\+]+";
        private readonly IValueValidator _uintValueValidator;
        private readonly IValueValidator _floatValueValidator;
        public ChangeSimulationVariableValueService()
        {
            this._uintValueValidator = new UintValueValidator();
            this._floatValueValidator = new FloatValueValidator(new FloatStringConverter());
        }
        public bool ChangeUintVariableValue(object oldValue, out object newValue)
        {
            UintVariableValueEditorViewModel editorViewModel =
                new UintVariableValueEditorViewModel(_uintValueValidator, oldValue);
            return ChangeVariableValue(oldValue, editorViewModel, UintInputPattern, out newValue);
        }
        public bool ChangeFloatVariableValue(object oldValue, out object newValue)
        {
            FloatVariableValueEditorViewModel editorViewModel =
                new FloatVariableValueEditorViewModel(this._floatValueValidator, oldValue);
            return ChangeVariableValue(oldValue, editorViewModel, FloatInputPattern, out newValue);
        }

        public bool ChangeUintArrayValue(object[] oldValues, string[] elementNames, out object[] newValue)
        {
            // Checked before any view model is built, because row i reads elementNames[i] and
            // fewer names would otherwise fail mid-build.
            CheckArrayElementValuesAndNamesCountEquality(oldValues, elementNames);

            ArrayVariableEditorViewModel editorViewModel = this.CreateUintEditorViewModel(oldValues, elementNames);
            return ChangeArrayValue(oldValues, editorViewModel, UintInputPattern, out newValue);
        }
        public bool ChangeFloatArrayValue(object[] oldValues, string[] elementNames, out object[] newValue)
        {
            CheckArrayElementValuesAndNamesCountEquality(oldValues, elementNames);

            ArrayVariableEditorViewModel editorViewModel = this.CreateFloatEditorViewModel(oldValues, elementNames);
            return ChangeArrayValue(oldValues, editorViewModel, FloatInputPattern, out newValue);
        }

        public bool ChangeBooleanArrayValue(object[] oldValues, string[] elementNames, out object[] newValue)
        {
            CheckArrayElementValuesAndNamesCountEquality(oldValues, elementNames);

            BooleanArrayVariableEditorViewModel inputFullViewModel = this.CreateBoolEditorViewModel(oldValues, elementNames);
            return ChangeBooleanArrayValue(oldValues, inputFullViewModel, out newValue);
        }
        private static bool ChangeVariableValue(object oldValue, VariableValueEditorViewModel editorViewModel,
            string inputPattern, out object newValue)
        {
            // ShowDialog returns a nullable bool, and only an explicit true counts as accepted;
            // both false and null fall through to the cancel path.
            bool? result = new NumericVariableValueEditor(inputPattern) { DataContext = editorViewModel }.ShowDialog();
            if (result == true)
            {
                newValue = editorViewModel.Value;
                return true;
            }

            // On cancel, the caller gets the very object it passed in, so it can compare
            // references to detect that nothing changed.
            newValue = oldValue;
            return false;
        }

        private static void CheckArrayElementValuesAndNamesCountEquality(object[] oldValues, string[] elementNames)
        {
            // For example, 3 values with 2 names throw an InvalidOperationException with no
            // message, before any dialog opens.
            if (oldValues.Length != elementNames.Length)
            {
                throw new InvalidOperationException();
            }
        }
        private static bool ChangeArrayValue(object[] oldValues, ArrayVariableEditorViewModel editorViewModel,
            string inputPattern, out object[] newValue)
        {
            bool? result = new ArrayVariableValueEditor(inputPattern) { DataContext = editorViewModel }.ShowDialog();
            if (result == true)
            {
                // Rows are read in collection order, so the value at index i comes from the row
                // built for element i, as long as the row order is unchanged.
                newValue = editorViewModel.Rows
                    .Select(row => row.ValueEditorViewModel.Value).ToArray();
                return true;
            }

            // This is the same array reference as oldValues, not a copy.
            newValue = oldValues;
            return false;
        }
        private static bool ChangeBooleanArrayValue(object[] oldValues, 
            BooleanArrayVariableEditorViewModel editorViewModel, out object[] newValue)
        {
            bool? result = new BooleanArrayVariableValueEditor() { DataContext = editorViewModel }.ShowDialog();
            if (result == true)
            {
                // Each row's bool is boxed into the result, so an element that arrived as a byte
                // or int comes back as a bool.
                newValue = editorViewModel.Rows
                    .Select(row => (object)row.Value).ToArray();
                return true;
            }

            newValue = oldValues;
            return false;
        }

        private ArrayVariableEditorViewModel CreateUintEditorViewModel(object[] oldElementValues, string[] elementNames)
        {
            // The indexed Select pairs each value with the name at the same position; each row
            // gets its own view model but shares the one uint validator.
            return new ArrayVariableEditorViewModel(
                new ObservableCollection<ArrayVariableEditorRowViewModel>(oldElementValues.Select((value, i) =>
                    new ArrayVariableEditorRowViewModel(elementNames[i], Resources.String505,
                    new UintVariableValueEditorViewModel(this._uintValueValidator, value)))));
        }

        private ArrayVariableEditorViewModel CreateFloatEditorViewModel(object[] oldElementValues, string[] elementNames)
        {
            return new ArrayVariableEditorViewModel(
                new ObservableCollection<ArrayVariableEditorRowViewModel>(oldElementValues.Select((value, i) =>
                    new ArrayVariableEditorRowViewModel(elementNames[i], Resources.String506,
                        new FloatVariableValueEditorViewModel(this._floatValueValidator, value)))));
        }
        /// <summary>
        /// Each old value is turned into a bool by ExtractBoolValue first, so an unsupported
        /// element type throws while the rows are being built.
        /// </summary>
        private BooleanArrayVariableEditorViewModel CreateBoolEditorViewModel(object[] oldElementValues, string[] elementNames)
        {
            return new BooleanArrayVariableEditorViewModel(
                new ObservableCollection<BooleanArrayVariableEditorRowViewModel>(oldElementValues.Select((value, i) =>
                    new BooleanArrayVariableEditorRowViewModel(elementNames[i], Resources.Boolean,
                        ExtractBoolValue(value)))));
        }
        /// <summary>
        /// A bool is returned as it is, and a byte or int is true only when greater than zero, so
        /// an int of -1 gives false. Any other type, and also null, reaches the discard arm and
        /// throws.
        /// </summary>
        internal static bool ExtractBoolValue(object value)
        {
            return value switch
            {
                bool booleanValue => booleanValue,
                byte byteValue => byteValue > 0,
                int intValue => intValue > 0,
                _ => throw new InvalidOperationException()
            };
        }
    }
}
