/*
 * Backs a dialog for editing an algorithm's group, number and version, validating each field as it
 * is set. The constructor copies the model's values into strings, splits the version into major,
 * minor and build parts, and registers one validator per property name. OnOk copies the edited
 * strings back into the model and joins the version parts with a dot. Constants holds the limits
 * and separators that the validators and the version split use.
 */
using System;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using MVP;
using Jalmenex.ExternalInterfaces;
using ProgramRelayFBD.DomainLayer.Entities;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.PresentationLayer.Presenters
{
    public sealed class AlgorithmPropertiesPresenter : BaseViewModelWithValidation
    {
        private readonly AlgorithmPropertiesModel _model;
        
        private string _group;
        private string _number;
        private string _majorVersion;
        private string _minorVersion;
        private string _buildVersion;

        /// <summary>
        /// All five setters follow the same order: a null value throws ArgumentNullException, then
        /// Validate runs on the new value before the field is replaced and OnPropertyChanged is
        /// called.
        /// </summary>
        public string BuildVersion
        {
            get { return _buildVersion; }
            set
            {
                if(value == null)
                    throw new ArgumentNullException("value");
                Validate(value, "BuildVersion");
                _buildVersion = value;
                OnPropertyChanged("BuildVersion");
            }
        }
        
        public string MinorVersion
        {
            get { return _minorVersion; }
            set
            {
                if(value == null)
                    throw new ArgumentNullException("value");
                Validate(value, "MinorVersion");
                _minorVersion = value;
                OnPropertyChanged("MinorVersion");
            }
        }

        public string MajorVersion
        {
            get { return _majorVersion; }
            set
            {
                if(value == null)
                    throw new ArgumentNullException("value");
                Validate(value, "MajorVersion");
                _majorVersion = value;
                OnPropertyChanged("MajorVersion");
            }
        }

        public string Number
        {
            get{ return _number; }
            set
            {
                if (value == null)
                    throw new ArgumentNullException("value");
                Validate(value, "Number");
                _number = value;
                OnPropertyChanged("Number"); 
            }
        }

        public string Group
        {
            get { return _group; }
            set
            {
                if (value == null)
                    throw new ArgumentNullException("value");
                Validate(value, "Group");
                _group = value;
                OnPropertyChanged("Group");
            }
        }
   
        public AlgorithmPropertiesPresenter(AlgorithmPropertiesModel model)
        {
            if (model == null)
                throw new ArgumentNullException("model");
            
            _model = model;
            _group = model.Group;
            // A null group stays null, while a null number falls back to "0".
            _number = model.Number ?? "0";

            // A null version becomes one empty part, so all three parts fall back to "0".
            string[] versions = model.Version == null ? new string[] { string.Empty } : model.Version.Split(Constants.PointDivider);
         
            uint part;
            // Each of the first three parts is parsed as uint, and a missing or non-numeric part
            // becomes "0": "1.2" gives 1, 2, 0 and "1.x.3" gives 1, 0, 3. Parts after the third
            // are dropped, and "07" is stored as "7".
            _majorVersion = UInt32.TryParse(versions.ElementAtOrDefault(0), out part) ? part.ToString() : "0";
            _minorVersion = UInt32.TryParse(versions.ElementAtOrDefault(1), out part) ? part.ToString() : "0";
            _buildVersion = UInt32.TryParse(versions.ElementAtOrDefault(2), out part) ? part.ToString() : "0";

            // The validators are added after the fields are filled, and the fields are assigned
            // directly, so the loaded values are not validated here.
            AddValidator("Group", ValidateGroup);
            AddValidator("Number", ValidateNumber);
            AddValidator("MajorVersion", ValidateVersion);
            AddValidator("MinorVersion", ValidateVersion);
            AddValidator("BuildVersion", ValidateVersion);
        }

        private static ValidationResult ValidateVersion(object o)
        {
            int result;
            // Accepts only a whole number from 0 to 99 after trimming, so "5" passes and "100" or
            // "-1" fail. The constructor's uint parse can still load a larger part such as 150.
            return !(Int32.TryParse(o.ToString().Trim(), out result) && result >= 0 && result <= 99)
                       ? new ValidationResult(false,
                                              Resources.HasWrittenWrongValue + Constants.BreakForTooltip +
                                              Resources.HasWrittenWrongVersionValue, null) : ValidationResult.SuccessResult;
        }

        private static ValidationResult ValidateNumber(object o)
        {
            int result;
            // Accepts 0 to MaxNumber (99999999), and a value beyond int range such as "5000000000"
            // fails TryParse and is rejected in the same way.
            return !((Int32.TryParse(o.ToString(), out result)) && result <= Constants.MaxNumber && result >= 0)
                       ? new ValidationResult(false,
                                              Resources.HasWrittenWrongValue + Constants.BreakForTooltip +
                                              Resources.AlgorithmNumberIsWrong, null)
                       : ValidationResult.SuccessResult;
        }

        private static ValidationResult ValidateGroup(object o)
        {
            string groupName = o.ToString();
            // Length is checked first, so a nine-character name gets the length message even if it
            // also holds non-ASCII characters. An empty name passes both checks.
            if (groupName.Length > Constants.MaxGroupNameLength)
                return new ValidationResult(false, Resources.TextContainsMore8Symbols, null);
            
            try
            {
                // The exception fallback makes any character outside US-ASCII, such as "é", throw
                // EncoderFallbackException instead of being replaced, and that becomes a failed
                // result.
                Encoding.GetEncoding(Constants.USASCII,
                         new EncoderExceptionFallback(),
                         new DecoderExceptionFallback())
                    .GetBytes(groupName);
            }
            catch (EncoderFallbackException)
            {
                return new ValidationResult(false,
                                            Resources.HasWrittenWrongValue +
                                            Constants.BreakForTooltip + Resources.GroupValidSymbols, null);
            }
            return ValidationResult.SuccessResult;
        }
        
        internal void OnOk()
        {
            _model.Group = _group;
            _model.Number = _number;
            // For example, the parts "1", "2" and "0" are stored as "1.2.0".
            _model.Version = _majorVersion + Constants.PointDivider + _minorVersion + Constants.PointDivider + _buildVersion;
        }
    }

    internal static class Constants
    {
        public const char PointDivider = '.';
        public const int MaxNumber = 99999999;
        public const int MaxGroupNameLength = 8;
        public const string USASCII = "us-ascii";
        /// <summary>
        /// Placed between the general wrong-value text and the specific reason in each validation
        /// message.
        /// </summary>
        public static readonly string BreakForTooltip = " " + Environment.NewLine;
    }
}
